using System;

namespace Rendario.Applications.Perseus.Project
{
    /// <summary>
    /// A channel of a tile layer: its histogram's range and the range that the user chose.
    /// </summary>
    public class ChannelDefinition : Plugin.Interfaces.IChannelDefinition
    {
        public ChannelDefinition()
        {
            Histogram = new Histogram();
        }

        public Histogram Histogram { get; private set; }
        public UInt16 UserMinPixelIntensity { get; set; }
        public UInt16 UserMaxPixelIntensity { get; set; }
    }

    public class Histogram
    {
        public UInt16 MinPixelIntensity { get; set; }
        public UInt16 MaxPixelIntensity { get; set; }
    }
}
