/*
 * Declares the tile layer view that plugins work with, in base types: the grid and its tiles,
 * origin and scan settings, field widths, channels, planes and acquisition state. The project
 * TileLayer holds matching data, but names and types differ in places, such as signed Planes and
 * TimeFrames, overlaps as Percentage and a non-null AcquisitionProgress.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;
using Rendario.Applications.Perseus.Base.Types;

namespace Rendario.Applications.Perseus.Plugin.Interfaces
{
    /// <summary>
    /// A tile layer as plugins see it: its grid of tiles, its acquisition settings, channels and
    /// planes.
    /// </summary>
    public interface ITileLayer : ILayer
    {
        bool IsLocked { get; }
        bool AutoHistogramEqualization { get; set; }
        Guid PluginGuid { get; set; }
        uint Columns { get; set; }
        uint Rows { get; set; }
        Position Origin { get; set; }
        Angle ScanRotation { get; set; }
        double HorizontalOverlap { get; set; }
        double VerticalOverlap { get; set; }
        int TilePixelWidth { get; set; }
        int TilePixelHeight { get; set; }
        PixelFormat PixelFormat { get; set; }
        int ReferenceChannelIndex { get; set; }
        Length TileHfw { get; set; }
        Length TileVfw { get; }
        /// <summary>
        /// In the project TileLayer, TotalHfw is TileHfw times 1 + (columns - 1) × (1 - overlap /
        /// 100), so 3 columns at 10 percent overlap span 2.8 tile widths.
        /// </summary>
        Length TotalHfw { get; set; }
        Length TotalVfw { get; }
        ITiles Tiles { get; }
        bool HasAcquiredTiles { get; }
        bool AllTilesAreAcquired { get; }
        bool IsMIPLayer { get; }
        bool IsSparse { get; }
        string MetaDataLocation { get; }
        bool SuspendTileUpdates { get; set; }

        IChannelDefinition CreateChannel();
        IChannelDefinition CreateChannel(UInt16 minPixelIntensity, UInt16 maxPixelIntensity);
        void AddChannel(IChannelDefinition channelDefinition);
        ReadOnlyObservableCollection<IChannelDefinition> ChannelDefinitions { get; }
        void ClearChannels();

        /// <summary>
        /// In the project TileLayer, Resize puts a tile in every new cell, while ResizeWithMask
        /// leaves new cells empty, which makes IsSparse true.
        /// </summary>
        void Resize(uint newColumns, uint newRows);
        void ResizeWithMask(uint newColumns, uint newRows);
        /// <summary>
        /// In the project TileLayer, this is CountTiles minus CountAcquiredTiles over non-empty
        /// cells only: a full 3 by 2 grid with 2 tiles acquired gives 4.
        /// </summary>
        int CountTilesToAcquire();
        int CountAcquiredTiles();
        int CountTiles();

        uint Planes { get; set; }
        Length PlaneSpacing { get; set; }
        Length FirstPlaneDistance { get; set; }
        int ReferencePlaneIndex { get; set; }
        int DisplayPlaneIndex { get; set; }
        IDictionary<int, IPlaneInfo> PlaneInfos { get; }
        bool PlanesUnaligned { get; set; }
        uint TimeFrames { get; set; }
        void SetPlaneInfo(int planeIndex, string label, Length? depth = null);
        IPlaneInfo GetPlaneInfo(int planeIndex);

        void Reset();
        void ResetPlane(int planeIndex);
        double? AcquisitionProgress { get; set; }
        event EventHandler<EventArgs<double>> AcquisitionProgressChanged;
        EventHandler<LayerDraggedEventArgs> Dragged { get; set; }
        EventHandler<RotatedEventArgs> ScanRotationChanged { get; set; }
        EventHandler AcquistionParameterChanged { get; set; }
    }
}
