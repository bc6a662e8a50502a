using System;
using System.Collections.ObjectModel;

namespace Rendario.Applications.Perseus.Plugin.Interfaces
{
    /// <summary>
    /// A group of layers as plugins see it, its children seen as plugin layers.
    /// </summary>
    public interface ILayerGroup : ILayer
    {
        Guid PluginGuid { get; set; }
        string MetaDataLocation { get; }
        ReadOnlyObservableCollection<ILayer> Layers { get; }
    }
}
