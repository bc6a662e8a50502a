using System;
using Rendario.Applications.Perseus.Base.Types;
using Rendario.Applications.Perseus.Project;

namespace Rendario.Applications.Perseus.Interfaces
{
    /// <summary>
    /// Tells of tile-set templates added to and removed from the application.
    /// </summary>
    public interface ITileLayerManager
    {
        event EventHandler<EventArgs<TileSetTemplate>> TemplateAdded;
        event EventHandler<EventArgs<TileSetTemplate>> TemplateRemoved;
    }
}
