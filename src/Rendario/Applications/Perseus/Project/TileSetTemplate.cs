using System;

namespace Rendario.Applications.Perseus.Project
{
    /// <summary>
    /// A template for tile sets: a tile layer with a plugin's parameters.
    /// </summary>
    public class TileSetTemplate : NotifyingObject
    {
        private string displayName;

        public Guid Guid { get; } = Guid.NewGuid();

        public string DisplayName
        {
            get { return displayName; }
            set { SetProperty(ref displayName, value); }
        }

        public TileLayer TileLayer { get; set; }
        public string SerializedPluginParameters { get; set; }
        public object PluginParametersObject { get; set; }
    }
}
