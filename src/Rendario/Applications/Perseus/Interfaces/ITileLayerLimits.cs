/*
 * Declares bounds on tile layer settings in the application's own types: counts of columns, rows
 * and tiles as uint, origin bounds as Length and Angle, and overlaps as Percentage. The
 * plugin-side ITileLayerLimits mirrors it with base types and overlaps as double.
 */
using Rendario.Types;

namespace Rendario.Applications.Perseus.Interfaces
{
    /// <summary>
    /// The limits on tile layers, in the application's unit types.
    /// </summary>
    public interface ITileLayerLimits
    {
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
        Percentage OverlapMax { get; }
        Percentage OverlapMin { get; }
        Length TileHfwMin { get; }
        Length TileHfwMax { get; }
    }
}
