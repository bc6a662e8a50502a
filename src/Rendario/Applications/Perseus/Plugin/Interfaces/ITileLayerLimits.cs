using Rendario.Applications.Perseus.Base.Types;

namespace Rendario.Applications.Perseus.Plugin.Interfaces
{
    /// <summary>
    /// The limits that a plugin sets on tile layers; overlaps in percent.
    /// </summary>
    public interface ITileLayerLimits
    {
        /// <summary>
        /// Each limit comes as a Min and Max pair, in the base types.
        /// </summary>
        uint ColumnsMax { get; }
        uint ColumnsMin { get; }
        uint RowsMax { get; }
        uint RowsMin { get; }
        uint TilesMax { get; }
        Length OriginMax { get; }
        Length OriginMin { get; }
        Angle OriginRMax { get; }
        Angle OriginRMin { get; }
        Angle OriginTiltMax { get; }
        Angle OriginTiltMin { get; }
        Length OriginZMax { get; }
        Length OriginZMin { get; }
        /// <summary>
        /// Plain doubles in percent, for example 20 for a fifth. The application form keeps
        /// Percentage.
        /// </summary>
        double OverlapMax { get; }
        double OverlapMin { get; }
        Length TileHfwMin { get; }
        Length TileHfwMax { get; }
    }
}
