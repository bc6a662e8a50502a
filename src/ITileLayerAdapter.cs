/*
 * Exposes a tile layer to plugins as a layer that raises property-change notifications, alongside
 * its tiles and owning project.
 */
using System.ComponentModel;
using Rendario.Applications.Perseus.Project;
using Rendario.Applications.Perseus.Plugin.Interfaces;

namespace Rendario.Applications.Perseus.Plugin.Services
{
    public interface ITileLayerAdapter : Plugin.Interfaces.ILayer, INotifyPropertyChanged
    {
        TileLayer TileLayer { get; }
        ITiles Tiles { get; }
        PerseusProject PerseusProject { get; }
    }
}
