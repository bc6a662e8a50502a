using System;

namespace Rendario.Applications.Perseus.Plugin.Interfaces
{
    /// <summary>
    /// A channel of a tile layer: the pixel intensity range that the user chose.
    /// </summary>
    public interface IChannelDefinition
    {
        UInt16 UserMinPixelIntensity { get; set; }
        UInt16 UserMaxPixelIntensity { get; set; }
    }
}
