/*
 * Declares what plugins may read and set on an annotation layer beyond ILayer, using base types
 * for lengths, positions and angles. Dragged is a settable delegate property, not an event.
 */
using System;
using System.Windows.Media;
using Rendario.Applications.Perseus.Base.Types;

namespace Rendario.Applications.Perseus.Plugin.Interfaces
{
    /// <summary>
    /// An annotation layer as plugins see it.
    /// </summary>
    public interface IAnnotationLayer : ILayer
    {
        Guid PluginGuid { get; set; }
        System.Drawing.Color Color { get; set; }
        Length Width { get; }
        Length Height { get; }
        Position Origin { get; set; }
        Angle Rotation { get; set; }
        Angle StageRotation { get; set; }
        double FillOpacity { get; set; }
        string MetaDataLocation { get; }
        Matrix Transform { get; }
        EventHandler<LayerDraggedEventArgs> Dragged { get; set; }
    }
}
