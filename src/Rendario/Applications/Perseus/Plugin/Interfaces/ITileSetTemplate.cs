/*
 * Declares a tile-set template as plugins see it: a named TileLayer view keyed by Guid, plugin
 * parameters kept both serialized and as an object, and a Destroyed event.
 */
using System;
using System.ComponentModel;

namespace Rendario.Applications.Perseus.Plugin.Interfaces
{
    /// <summary>
    /// A tile-set template as plugins see it.
    /// </summary>
    public interface ITileSetTemplate : INotifyPropertyChanged
    {
        Guid Guid { get; }
        string DisplayName { get; set; }
        ITileLayer TileLayer { get; }
        string SerializedPluginParameters { get; set; }
        object PluginParametersObject { get; set; }
        bool IsDestroyed { get; }
        event EventHandler Destroyed;
    }
}
