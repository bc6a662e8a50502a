/*
 * Exposes a plugin's tile layer limits through the application's ITileLayerLimits interface. Row,
 * column and tile counts are returned as the same uint values. Length, angle and overlap limits
 * are converted on each read with ToRendarioType or ToRendarioPercentage. Nothing is cached, so
 * each read reflects the plugin object's current values. Only a maximum is offered for the tile
 * count.
 */
using Rendario.Applications.Perseus.Plugin.Interfaces;
using Rendario.Applications.Perseus.Base.Types;
using Rendario.Applications.Perseus.Base.Types.Conversions;
using Rendario.Applications.Perseus.Base;

namespace Rendario.Applications.Perseus.Plugin.Services
{
    class PluginTileLayerLimitsAdapter : Rendario.Applications.Perseus.Interfaces.ITileLayerLimits
    {
        /// <summary>
        /// The plugin-side limits object, set once in the constructor and read on every property
        /// access.
        /// </summary>
        private ITileLayerLimits limits;
        public PluginTileLayerLimitsAdapter(Plugin.Interfaces.ITileLayerLimits limits)
        {
            this.limits = limits;
        }
        public uint ColumnsMax
        {
            get { return limits.ColumnsMax; }
        }

        public uint ColumnsMin
        {
            get { return limits.ColumnsMin; }
        }

        /// <summary>
        /// Each Min/Max pair is converted independently, and this adapter does not check that the
        /// minimum is not above the maximum.
        /// </summary>
        public Rendario.Types.Length OriginMax
        {
            get { return limits.OriginMax.ToRendarioType(); }
        }

        public Rendario.Types.Length OriginMin
        {
            get { return limits.OriginMin.ToRendarioType(); }
        }

        /// <summary>
        /// The R and tilt angle limits go through the same ToRendarioType call as the lengths, with
        /// the overload chosen by the source type.
        /// </summary>
        public Rendario.Types.Angle OriginRMax
        {
            get { return limits.OriginRMax.ToRendarioType(); }
        }

        public Rendario.Types.Angle OriginRMin
        {
            get { return limits.OriginRMin.ToRendarioType(); }
        }

        public Rendario.Types.Angle OriginTiltMax
        {
            get { return limits.OriginTiltMax.ToRendarioType(); }
        }

        public Rendario.Types.Angle OriginTiltMin
        {
            get { return limits.OriginTiltMin.ToRendarioType(); }
        }

        public Rendario.Types.Length OriginZMax
        {
            get { return limits.OriginZMax.ToRendarioType(); }
        }

        public Rendario.Types.Length OriginZMin
        {
            get { return limits.OriginZMin.ToRendarioType(); }
        }

        /// <summary>
        /// Overlap limits use a separate percentage conversion instead of ToRendarioType.
        /// </summary>
        public Rendario.Types.Percentage OverlapMax
        {
            get { return limits.OverlapMax.ToRendarioPercentage(); }
        }

        public Rendario.Types.Percentage OverlapMin
        {
            get { return limits.OverlapMin.ToRendarioPercentage(); }
        }

        public uint RowsMax
        {
            get { return limits.RowsMax; }
        }

        public uint RowsMin
        {
            get { return limits.RowsMin; }
        }

        /// <summary>
        /// Unlike rows and columns, the tile count has only an upper limit here.
        /// </summary>
        public uint TilesMax
        {
            get { return limits.TilesMax; }
        }


        /// <summary>
        /// These tile HFW bounds are converted like the origin lengths.
        /// </summary>
        public Rendario.Types.Length TileHfwMin
        {
            get{return limits.TileHfwMin.ToRendarioType();}
        }

        public Rendario.Types.Length TileHfwMax
        {
            get{return limits.TileHfwMax.ToRendarioType();}
        }
        
    }
}
