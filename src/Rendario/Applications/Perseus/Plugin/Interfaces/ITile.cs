using System;
using System.Collections.Generic;

namespace Rendario.Applications.Perseus.Plugin.Interfaces
{
    /// <summary>
    /// One tile of a tile layer as plugins see it.
    /// </summary>
    public interface ITile
    {
        Guid TileLayerGuid { get; }
        int Column { get; }
        int Row { get; }
        bool InProgress { get; set; }
        bool Queued { get; set; }
        bool Acquired { get; set; }
        bool IsDestroyed { get; }
        event EventHandler Destroyed;
    }

    /// <summary>
    /// The tiles of a tile layer, by column and row or in sequence.
    /// </summary>
    public interface ITiles : IEnumerable<ITile>
    {
        ITile this[int column, int row] { get; }
    }
}
