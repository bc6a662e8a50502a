/*
 * Declares the events through which the application reports removed layers and groups, resized and
 * reset tile layers, and deleted tiles. Each event's argument class holds only the project object
 * it is given. TileDeletedEventArgs reads its TileLayer from the tile, so it reports whatever
 * layer that TileData was built with.
 */
using System;

namespace Rendario.Applications.Perseus.Interfaces
{
    /// <summary>
    /// Tells of changes to the current project's layers and tiles.
    /// </summary>
    public interface IProjectWatcher
    {
        event EventHandler<LayerRemovedEventArgs> LayerRemoved;
        event EventHandler<GroupRemovedEventArgs> GroupRemoved;
        event EventHandler<TileLayerResizedEventArgs> TileLayerResized;
        event EventHandler<TileLayerResetEventArgs> TileLayerReset;
        event EventHandler<TileDeletedEventArgs> TileDeleted;
    }

    public class LayerRemovedEventArgs : EventArgs
    {
        public LayerRemovedEventArgs(Project.ILayer layer)
        {
            Layer = layer;
        }

        public Project.ILayer Layer { get; private set; }
    }

    public class GroupRemovedEventArgs : EventArgs
    {
        public GroupRemovedEventArgs(Project.ILayerGroup layerGroup)
        {
            LayerGroup = layerGroup;
        }

        public Project.ILayerGroup LayerGroup { get; private set; }
    }

    /// <summary>
    /// Carries no data, so a handler cannot tell from it which layer was resized.
    /// </summary>
    public class TileLayerResizedEventArgs : EventArgs
    {
    }

    public class TileLayerResetEventArgs : EventArgs
    {
        public TileLayerResetEventArgs(Project.TileLayer tileLayer)
        {
            TileLayer = tileLayer;
        }

        public Project.TileLayer TileLayer { get; private set; }
    }

    public class TileDeletedEventArgs : EventArgs
    {
        public TileDeletedEventArgs(Project.TileData tile)
        {
            Tile = tile;
        }

        public Project.TileData Tile { get; private set; }

        public Project.TileLayer TileLayer
        {
            // Read from the tile on each access, so it needs a non-null Tile.
            get { return Tile.TileLayer; }
        }
    }
}
