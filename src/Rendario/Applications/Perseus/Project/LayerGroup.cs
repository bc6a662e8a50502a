/*
 * A layer that holds child layers in an ObservableCollection changed in place, with a plugin Guid
 * and an init-only metadata location.
 */
using System;
using System.Collections.ObjectModel;

namespace Rendario.Applications.Perseus.Project
{
    public class LayerGroup : Layer, ILayerGroup
    {
        public Guid PluginGuid { get; set; }

        public string MetaDataLocation { get; init; }

        public ObservableCollection<ILayer> Layers { get; } = new ObservableCollection<ILayer>();
    }
}
