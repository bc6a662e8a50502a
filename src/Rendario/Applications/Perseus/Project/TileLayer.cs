using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using Rendario.Types;
using Rendario.Applications.SAL;
using Rendario.Applications.SAL.SharedDataTypes;
using Rendario.Applications.Perseus.Base.Types.Conversions;
using Rendario.Applications.Perseus.Plugin.Interfaces;

namespace Rendario.Applications.Perseus.Project
{
    /// <summary>
    /// A grid of tiles, [column, row], acquired with one set of scan settings. A cell may be empty,
    /// which makes the layer sparse.
    /// </summary>
    public class TileLayer : Layer
    {
        private Angle scanRotation;
        private StagePosition origin;

        public TileLayer(uint columns, uint rows)
        {
            Tiles = new TileData[0, 0];
            Resize(columns, rows);
        }

        public TileData[,] Tiles { get; private set; }

        public uint Columns
        {
            get { return (uint)Tiles.GetLength(0); }
            set { Resize(value, Rows); }
        }

        public uint Rows
        {
            get { return (uint)Tiles.GetLength(1); }
            set { Resize(Columns, value); }
        }

        /// <summary>
        /// Keeps the tiles that still fit and puts a new tile in every new cell.
        /// </summary>
        public void Resize(uint columns, uint rows)
        {
            Resize(columns, rows, true);
        }

        /// <summary>
        /// Keeps the tiles that still fit and leaves every new cell empty.
        /// </summary>
        public void ResizeWithMask(uint columns, uint rows)
        {
            Resize(columns, rows, false);
        }

        private void Resize(uint columns, uint rows, bool fillNewCells)
        {
            var tiles = new TileData[columns, rows];
            for (int column = 0; column < columns; column++)
            {
                for (int row = 0; row < rows; row++)
                {
                    if (column < Columns && row < Rows)
                    {
                        tiles[column, row] = Tiles[column, row];
                    }
                    else if (fillNewCells)
                    {
                        tiles[column, row] = new TileData(this, column, row);
                    }
                }
            }
            Tiles = tiles;
        }

        private IEnumerable<TileData> ExistingTiles
        {
            get { return Tiles.Cast<TileData>().Where(tile => tile != null); }
        }

        public bool IsSparse { get { return Tiles.Cast<TileData>().Any(tile => tile == null); } }

        public int CountTiles()
        {
            return ExistingTiles.Count();
        }

        public int CountAcquiredTiles()
        {
            return ExistingTiles.Count(tile => tile.Acquired);
        }

        public int CountTilesToAcquire()
        {
            return CountTiles() - CountAcquiredTiles();
        }

        public bool HasAcquiredTiles { get { return ExistingTiles.Any(tile => tile.Acquired); } }

        public bool AllTilesAreAcquired { get { return ExistingTiles.Any() && ExistingTiles.All(tile => tile.Acquired); } }

        /// <summary>
        /// Every tile is to be acquired again, and the progress goes back to 0.
        /// </summary>
        public void Reset(string projectLocation)
        {
            foreach (TileData tile in ExistingTiles)
            {
                tile.InProgress = false;
                tile.Queued = false;
                tile.Acquired = false;
            }
            SetAcquisitionProgress(0);
        }

        /// <summary>
        /// The plane is to be acquired again, so no tile stays acquired; its plane info goes too
        /// when <paramref name="removePlaneInfo"/> is true.
        /// </summary>
        public void ResetPlane(int planeIndex, bool removePlaneInfo, PerseusProject project)
        {
            foreach (TileData tile in ExistingTiles)
            {
                tile.Acquired = false;
            }
            if (removePlaneInfo)
            {
                PlaneInfos.Remove(planeIndex);
            }
        }

        public double AcquisitionProgress { get; private set; }

        /// <summary>
        /// Stores the progress, null as 0, and raises PropertyChanged for AcquisitionProgress.
        /// </summary>
        public void SetAcquisitionProgress(double? progress)
        {
            AcquisitionProgress = progress ?? 0;
            OnPropertyChanged(nameof(AcquisitionProgress));
        }

        public ScanResolution ScanResolution { get; set; } = new ScanResolution(1024, 1024);
        public Percentage OverlapHorizontal { get; set; }
        public Percentage OverlapVertical { get; set; }
        public Length TileHfw { get; set; }

        public Length TileVfw
        {
            get { return new Length(TileHfw.Metres * ScanResolution.Height / ScanResolution.Width); }
        }

        /// <summary>
        /// The width of all columns together, neighbours overlapping; setting it sets TileHfw.
        /// </summary>
        public Length TotalHfw
        {
            get { return new Length(TileHfw.Metres * TileSpan(Columns, OverlapHorizontal)); }
            set { TileHfw = new Length(value.Metres / TileSpan(Columns, OverlapHorizontal)); }
        }

        public Length TotalVfw
        {
            get { return new Length(TileVfw.Metres * TileSpan(Rows, OverlapVertical)); }
        }

        /// <summary>
        /// How many tile widths <paramref name="count"/> tiles span when each overlaps the next.
        /// </summary>
        private static double TileSpan(uint count, Percentage overlap)
        {
            return 1 + ((double)count - 1) * (1 - overlap.Percent / 100);
        }

        public Angle ScanRotation
        {
            get { return scanRotation; }
            set
            {
                if (scanRotation != value)
                {
                    scanRotation = value;
                    var handler = ScanRotationChanged;
                    if (handler != null)
                    {
                        handler(this, new Base.Types.RotatedEventArgs(value.ToBase()));
                    }
                }
            }
        }

        public event EventHandler<Base.Types.RotatedEventArgs> ScanRotationChanged;

        public StagePosition GetTransformedOrigin()
        {
            return origin;
        }

        public void SetTransformedOrigin(StagePosition position)
        {
            origin = position;
        }

        public event EventHandler<Base.Types.LayerDraggedEventArgs> Dragged;

        /// <summary>
        /// Called by the view when the user drags the layer to <paramref name="position"/>: moves
        /// the layer's origin there and raises Dragged.
        /// </summary>
        public void Drag(StagePosition position)
        {
            SetTransformedOrigin(position);
            var handler = Dragged;
            if (handler != null)
            {
                handler(this, new Base.Types.LayerDraggedEventArgs(position.ToBase()));
            }
        }

        public IDictionary<int, IPlaneInfo> PlaneInfos { get; } = new Dictionary<int, IPlaneInfo>();

        public void SetPlaneInfo(int planeIndex, string label, Base.Types.Length? depth)
        {
            PlaneInfos[planeIndex] = new PlaneInfo(label, depth);
        }

        /// <summary>
        /// Null when the plane has no info.
        /// </summary>
        public IPlaneInfo GetPlaneInfo(int planeIndex)
        {
            IPlaneInfo planeInfo;
            PlaneInfos.TryGetValue(planeIndex, out planeInfo);
            return planeInfo;
        }

        public bool AutoCBCorrection { get; set; }
        public Guid PluginGuid { get; set; }
        public PixelFormat PixelFormat { get; set; }
        public int ReferenceChannelIndex { get; set; }
        public bool SuspendTileUpdates { get; set; }
        public int Planes { get; set; }
        public Length PlaneSpacing { get; set; }
        public Length FirstPlaneDistance { get; set; }
        public int ReferencePlane { get; set; }
        public int DisplayPlane { get; set; }
        public bool PlanesUnaligned { get; set; }
        public int TimeFrames { get; set; }
        public ObservableCollection<ChannelDefinition> ChannelDefinitions { get; } = new ObservableCollection<ChannelDefinition>();
        public bool IsMIPLayer { get; init; }
        public string MetaDataLocation { get; init; }
    }
}
