using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Rendario.Types;
using Rendario.Applications.SAL.SharedDataTypes;
using Rendario.Applications.Perseus.Base.Types.Conversions;

namespace Rendario.Applications.Perseus.Project
{
    /// <summary>
    /// A layer of annotations drawn over the stage.
    /// </summary>
    public class AnnotationLayer : Layer
    {
        public Guid PluginGuid { get; set; }
        public System.Drawing.Color Color { get; set; }
        public double FillOpacity { get; set; }
        public Length TotalHfw { get; set; }
        public Length TotalVfw { get; set; }
        public StagePosition StagePosition { get; set; }
        public Angle Rotation { get; set; }
        public Angle Angle { get; set; }
        public string MetaDataLocation { get; init; }
        public TransformHistory TransformHistory { get; } = new TransformHistory();

        public event EventHandler<Base.Types.LayerDraggedEventArgs> Dragged;

        /// <summary>
        /// Called by the view when the user drags the layer to <paramref name="position"/>: moves
        /// the layer there and raises Dragged.
        /// </summary>
        public void Drag(StagePosition position)
        {
            StagePosition = position;
            var handler = Dragged;
            if (handler != null)
            {
                handler(this, new Base.Types.LayerDraggedEventArgs(position.ToBase()));
            }
        }
    }

    /// <summary>
    /// The transforms applied to a layer, in the order applied.
    /// </summary>
    public class TransformHistory : List<Matrix>
    {
        /// <summary>
        /// The one transform that applies the whole history in order; the identity when empty.
        /// </summary>
        public Matrix Aggregate()
        {
            return Enumerable.Aggregate(this, Matrix.Identity, (total, next) => total * next);
        }
    }
}
