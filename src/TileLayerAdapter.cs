/*
 * Exposes a project tile layer to plugins through ITileLayer, converting between the project's own
 * quantity types and the plugin base types (lengths, angles, positions, percentages) as values
 * pass in either direction. The constructor hands the layer to the LayerAdapter base, builds the
 * tile collection, and subscribes to the layer's channel list and property changes. OnDestroyed
 * removes both subscriptions before handing on to the base and the tile collection. Channel
 * definitions are mirrored into a read-only observable copy that is rebuilt whenever the project
 * list changes, and lock state comes from the lock service keyed by the layer Guid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Rendario.Applications.Perseus.Base.Types;
using Rendario.Applications.Perseus.Base.Types.Conversions;
using Rendario.Applications.Perseus.Plugin.Interfaces;
using Rendario.Applications.Perseus.Project;
using Rendario.Applications.Perseus.Plugin.Interfaces.Services;
using System.Windows.Media;
using Feitype = Rendario.Types;

using EventArgs = Rendario.Applications.Perseus.Base.Types.EventArgs;

namespace Rendario.Applications.Perseus.Plugin.Services
{

    internal class TileLayerAdapter : LayerAdapter, ITileLayer
    {
        /// <summary>
        /// Supplies the file system location for Reset and is passed whole to ResetPlane.
        /// </summary>
        private readonly PerseusProject project;
        /// <summary>
        /// Queried on each IsLocked read; nothing from it is cached here.
        /// </summary>
        private readonly ILayerLockService layerLockService;

        /// <summary>
        /// List of channels, we keep two lists (one normal fora convenient implementation and one read only list to return)
        /// </summary>
        private ObservableCollection<IChannelDefinition> channelDefinitions;
        /// <summary>
        /// Wraps channelDefinitions, so it always shows the current contents of that list without
        /// letting plugins change it.
        /// </summary>
        private ReadOnlyObservableCollection<IChannelDefinition> readonlyChannelDefinitions;


        public TileLayerAdapter(Rendario.Applications.Perseus.Project.ILayer layer, PerseusProject project, ILayersManagerService layersManagerService, ILayerLockService layerLockService) : base(layer, layersManagerService)
        {

            this.project = project;
            this.layerLockService = layerLockService;

            // TileLayer is read through the base class's Layer, so the base constructor must have
            // run first; the tiles collection is bound to this layer for the adapter's lifetime.
            Tiles = new Tiles(TileLayer);

            TileLayer.ChannelDefinitions.CollectionChanged += ChannelDefinitions_CollectionChanged;
            TileLayer.PropertyChanged += TileLayer_PropertyChanged;

            // The project layer's drag and rotation notifications are re-raised with the adapter
            // as sender; each delegate is read when the notification fires, so assignments made
            // later take effect.
            TileLayer.Dragged += (sender, args) => { if (Dragged != null) Dragged(this, args); };
            TileLayer.ScanRotationChanged += (sender, args) => { if (ScanRotationChanged != null) ScanRotationChanged(this, args); };
        }

        /// <summary>
        /// The two handlers added in the constructor are removed first, then the base class runs
        /// its own destroy step, and only after that is the tile collection told the layer is gone.
        /// </summary>
        protected override void OnDestroyed()
        {
            TileLayer.ChannelDefinitions.CollectionChanged -= ChannelDefinitions_CollectionChanged;
            TileLayer.PropertyChanged -= TileLayer_PropertyChanged;

            base.OnDestroyed();
            (Tiles as Tiles).LayerDestroyed();
        }

        private void TileLayer_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the acquisition progress property is relayed; all other property changes on the
            // layer are ignored here.
            if (e.PropertyName == "AcquisitionProgress")
            {
                if (AcquisitionProgressChanged != null)
                {
                    // The sender is the adapter, as for the other events; the event is raised even
                    // when the progress value is null.
                    AcquisitionProgressChanged(this, new EventArgs<double>(TileLayer.AcquisitionProgress));
                }
            }
        }

        private void ChannelDefinitions_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RefreshChannelDefinitions();
        }

        /// <summary>
        /// Clear raises a reset notification and each Add raises its own, so subscribers see the
        /// whole list rebuilt; for example, a layer with three channels produces one reset and
        /// three additions per change.
        /// </summary>
        private void RefreshChannelDefinitions()
        {
            // The collections are built once and then refilled, so a reference taken from
            // ChannelDefinitions earlier sees later changes and is notified of them.
            if (channelDefinitions == null)
            {
                channelDefinitions = new ObservableCollection<IChannelDefinition>();
                readonlyChannelDefinitions = new ReadOnlyObservableCollection<IChannelDefinition>(channelDefinitions);
            }
            channelDefinitions.Clear();
            foreach (IChannelDefinition channel in TileLayer.ChannelDefinitions)
            {
                channelDefinitions.Add(channel);
            }
        }

        /// <summary>
        /// The base class stores the layer as the general interface; this cast recovers the tile
        /// layer that every forwarding member below uses.
        /// </summary>
        protected TileLayer TileLayer
        {
            get { return Layer as TileLayer; }
        }

        /// <summary>
        /// Lets an adapter be passed wherever a project TileLayer is expected; a null adapter
        /// throws NullReferenceException because the operator dereferences it.
        /// </summary>
        public static implicit operator TileLayer(TileLayerAdapter tlAdapter)
        {
            return tlAdapter.TileLayer;
        }

        public bool IsLocked
        {
            get { return layerLockService[Guid].IsLocked; }
        }

        public bool AutoHistogramEqualization
        {
            get { return TileLayer.AutoCBCorrection; }
            set { TileLayer.AutoCBCorrection = value; }
        }

        public Guid PluginGuid
        {
            get { return TileLayer.PluginGuid; }
            set { TileLayer.PluginGuid = value; }
        }

        public uint Columns
        {
            get { return TileLayer.Columns; }
            set { TileLayer.Columns = value; }
        }

        public uint Rows
        {
            get { return TileLayer.Rows; }
            set { TileLayer.Rows = value; }
        }

        public Position Origin
        {
            // Reads and writes the transformed origin rather than a raw stored one, converting
            // between the base Position and the layer's position type.
            get { return TileLayer.GetTransformedOrigin().ToBase(); }
            set { TileLayer.SetTransformedOrigin(value.ToSalPosition()); }
        }

        public Angle ScanRotation
        {
            get { return TileLayer.ScanRotation.ToBase(); }
            // The quantity angle is cast to the layer's own angle type.
            set { TileLayer.ScanRotation = (Feitype.Angle)value.ToQuantity(); }
        }

        public double HorizontalOverlap
        {
            get { return TileLayer.OverlapHorizontal.ToDouble(); }
            set { TileLayer.OverlapHorizontal = value.ToRendarioPercentage(); }
        }

        public double VerticalOverlap
        {
            get { return TileLayer.OverlapVertical.ToDouble(); }
            set { TileLayer.OverlapVertical = value.ToRendarioPercentage(); }
        }

        public int TilePixelWidth
        {
            get { return TileLayer.ScanResolution.Width; }
            // The resolution is read, only its width is changed, and the whole value is written
            // back through the layer's setter, so the current height is kept.
            set { SAL.ScanResolution res = TileLayer.ScanResolution; res.Width = value; TileLayer.ScanResolution = res; }
        }

        public int TilePixelHeight
        {
            get { return TileLayer.ScanResolution.Height; }
            // The same read-change-write as for width, so the current width is kept.
            set { SAL.ScanResolution res = TileLayer.ScanResolution; res.Height = value; TileLayer.ScanResolution = res; }
        }

        public PixelFormat PixelFormat
        {
            get { return TileLayer.PixelFormat; }
            set { TileLayer.PixelFormat = value; }
        }

        public int ReferenceChannelIndex
        {
            get { return TileLayer.ReferenceChannelIndex; }
            set { TileLayer.ReferenceChannelIndex = value; }
        }

        public Length TileHfw
        {
            get { return TileLayer.TileHfw.ToBase(); }
            set { TileLayer.TileHfw = value.ToRendarioType(); }
        }



        public Length TotalHfw
        {
            get
            {
                return TileLayer.TotalHfw.ToBase();
            }
            set
            {
                TileLayer.TotalHfw = value.ToRendarioType();
            }
        }

        public Length TotalVfw
        {
            get { return TileLayer.TotalVfw.ToBase(); }
        }

        public ITiles Tiles { get; private set; }

        public bool HasAcquiredTiles { get { return TileLayer.HasAcquiredTiles; } }

        public bool AllTilesAreAcquired { get { return TileLayer.AllTilesAreAcquired; } }

        public bool IsMIPLayer { get { return TileLayer.IsMIPLayer; } }

        public IChannelDefinition CreateChannel()
        {
            return new ChannelDefinition();
        }

        public IChannelDefinition CreateChannel(UInt16 minPixelIntensity, UInt16 maxPixelIntensity)
        {
            // The object initializer sets the bounds on the Histogram object the channel already
            // has instead of replacing it, and the user range starts equal to the histogram range:
            // CreateChannel(100, 4000) gives a histogram and user minimum of 100 and a maximum of
            // 4000. The channel is not added to the layer; AddChannel does that.
            return new ChannelDefinition { Histogram = { MaxPixelIntensity = maxPixelIntensity, MinPixelIntensity = minPixelIntensity }, UserMinPixelIntensity = minPixelIntensity, UserMaxPixelIntensity = maxPixelIntensity };
        }

        /// <summary>
        /// Adding a new channel, DO NOT USE CreateChannel as a validation for this function is
        /// required since it is an interface.
        /// </summary>
        /// <param name="channelDefinition"></param>
        public void AddChannel(IChannelDefinition channelDefinition)
        {
            // Only the project ChannelDefinition type can be stored in the layer, so any other
            // IChannelDefinition implementation is rejected with ArgumentException; a null
            // argument is rejected the same way.
            ChannelDefinition channelDef = channelDefinition as ChannelDefinition;
            if (channelDef == null)
            {
                throw new ArgumentException("Given argument is not a valid channel definition.");
            }
            // Adding to the project list raises CollectionChanged, which refreshes the read-only
            // copy.
            TileLayer.ChannelDefinitions.Add(channelDef);
        }

        /// <summary>
        /// To avoid confusion, this function is here to get rid of the Project namespace. Can be used
        /// when accessing the channels.
        /// </summary>
        public ReadOnlyObservableCollection<IChannelDefinition> ChannelDefinitions
        {
            get
            {
                // The copy is built on first read; after that, the CollectionChanged handler keeps
                // it current.
                if (channelDefinitions == null)
                {
                    RefreshChannelDefinitions();
                }
                return readonlyChannelDefinitions;
            }
        }

        public void ClearChannels()
        {
            // Removes one channel at a time from the front, so the project list raises a
            // notification and the read-only copy is rebuilt once per removed channel; three
            // channels mean three rebuilds.
            while (TileLayer.ChannelDefinitions.Count > 0)
            {
                TileLayer.ChannelDefinitions.RemoveAt(0);
            }
        }

        public void Resize(uint newColumns, uint newRows)
        {
            TileLayer.Resize(newColumns, newRows);
        }

        public void ResizeWithMask(uint newColumns, uint newRows)
        {
            TileLayer.ResizeWithMask(newColumns, newRows);
        }

        public bool SuspendTileUpdates
        {
            get { return TileLayer.SuspendTileUpdates; }
            set { TileLayer.SuspendTileUpdates = value; }
        }

        public int CountTilesToAcquire()
        {
            return TileLayer.CountTilesToAcquire();
        }

        public int CountAcquiredTiles()
        {
            return TileLayer.CountAcquiredTiles();
        }

        public int CountTiles()
        {
            return TileLayer.CountTiles();
        }

        public uint Planes
        {
            // Converts between the layer's int count and the interface's uint; in the default
            // unchecked context, a value outside the other type's range wraps instead of throwing.
            get { return (uint)TileLayer.Planes; }
            set { TileLayer.Planes = (int) value; }
        }

        public Length PlaneSpacing
        {
            get { return TileLayer.PlaneSpacing.ToBase(); }
            set { TileLayer.PlaneSpacing = value.ToRendarioType(); }
        }

        public Length FirstPlaneDistance
        {
            get { return TileLayer.FirstPlaneDistance.ToBase(); }
            set { TileLayer.FirstPlaneDistance = value.ToRendarioType(); }
        }

        public int ReferencePlaneIndex
        {
            get { return TileLayer.ReferencePlane; }
            set { TileLayer.ReferencePlane = value; }
        }

        public int DisplayPlaneIndex
        {
            get { return TileLayer.DisplayPlane; }
            set { TileLayer.DisplayPlane = value; }
        }

        /// <summary>
        /// Hands back whatever the layer returns, without wrapping or copying it in this adapter.
        /// </summary>
        public IDictionary<int, IPlaneInfo> PlaneInfos
        {
            get { return TileLayer.PlaneInfos; }
        }

        public bool PlanesUnaligned
        {
            get { return TileLayer.PlanesUnaligned; }
            set { TileLayer.PlanesUnaligned = value; }
        }

        public uint TimeFrames
        {
            get { return (uint)TileLayer.TimeFrames; }
            // The same int and uint conversion as Planes.
            set { TileLayer.TimeFrames = (int) value; }
        }

        public Length TileVfw
        {
            get { return TileLayer.TileVfw.ToBase(); }
        }

        public void SetPlaneInfo(int planeIndex, string label, Length? depth = null)
        {
            TileLayer.SetPlaneInfo(planeIndex, label, depth);
        }

        public IPlaneInfo GetPlaneInfo(int planeIndex)
        {
            return TileLayer.GetPlaneInfo(planeIndex);
        }

        public bool IsSparse
        {
            get
            {
                return TileLayer.IsSparse;
            }
        }

        public string MetaDataLocation
        {
            get
            {
                return TileLayer.MetaDataLocation;
            }
        }

        public void Reset()
        {
            TileLayer.Reset(project.FileSystemLocation);
        }

        public void ResetPlane(int planeIndex)
        {
            // Unlike Reset, which passes only the project's file system location, this passes the
            // whole project plus a fixed true flag.
            TileLayer.ResetPlane(planeIndex, true, project);
        }

        public double? AcquisitionProgress
        {
            get { return TileLayer.AcquisitionProgress; }
            // Writes go through SetAcquisitionProgress rather than a property setter; a resulting
            // AcquisitionProgress property change is relayed as AcquisitionProgressChanged.
            set { TileLayer.SetAcquisitionProgress(value); }
        }

        public event EventHandler<EventArgs<double>> AcquisitionProgressChanged;
        /// <summary>
        /// Dragged, ScanRotationChanged and AcquistionParameterChanged are settable delegate
        /// properties rather than events, so assigning one replaces any handler already there.
        /// </summary>
        public EventHandler<LayerDraggedEventArgs> Dragged { get; set; }
        public EventHandler<RotatedEventArgs> ScanRotationChanged { get; set; }
        public EventHandler AcquistionParameterChanged{ get; set; }

        public override bool Equals(Object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            TileLayerAdapter objAsTileLayerAdapter = obj as TileLayerAdapter;
            if (objAsTileLayerAdapter == null)
            {
                return false;
            }
            // Equality is identity of the wrapped project layer, matching GetHashCode, which
            // hashes that same layer.
            return ReferenceEquals(TileLayer, objAsTileLayerAdapter.TileLayer);

        }

        public bool Equals(ITileLayer other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            TileLayerAdapter otherAsTileLayerAdapter = other as TileLayerAdapter;
            if (otherAsTileLayerAdapter == null)
            {
                return false;
            }
            return ReferenceEquals(TileLayer, otherAsTileLayerAdapter.TileLayer);
        }

        public bool Equals(TileLayer other)
        {
            if (other == null)
            {
                return false;
            }
            return ReferenceEquals(TileLayer, other);
        }

        public override int GetHashCode()
        {
            return TileLayer.GetHashCode();
        }

        /// <summary>
        /// Both null gives true, a null left side otherwise gives false, and Equals(ITileLayer)
        /// decides the rest, so an ITileLayer that is not a TileLayerAdapter is never equal.
        /// </summary>
        public static bool operator ==(TileLayerAdapter x, ITileLayer y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }
            if (ReferenceEquals(x, null))
            {
                return false;
            }
            return x.Equals(y);
        }

        public static bool operator !=(TileLayerAdapter x, ITileLayer y)
        {
            return !(x == y);
        }
    }
}
