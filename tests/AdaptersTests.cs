/*
 * Exercises Adapters, which gives plugins adapter objects over the application's project model
 * (layers, groups, tile layers, tiles, templates, the project and tile-layer limits) and maps
 * those adapters back to the objects they wrap. Each test builds a HostApplication with the
 * project set as current, runs Initialize, and then asks Adapters.CreateAdapter for views. The
 * tests assert that one adapter is kept per object, that settings reach the wrapped object through
 * their unit conversions, and that events come from the adapter. The lifecycle tests drive
 * removals, tile deletions, resets and template removal through the host's HostProjectWatcher and
 * HostTileLayerManager. Those change the model and then raise events, after which the tests expect
 * the matching adapters to be destroyed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Media;
using Rendario.Applications.Perseus.Base.Interfaces;
using Rendario.Applications.Perseus.Base.Types;
using Rendario.Applications.Perseus.Host;
using Rendario.Applications.Perseus.Plugin.Interfaces;
using Rendario.Applications.Perseus.Plugin.Interfaces.Services;
using Rendario.Applications.Perseus.Project;
using Rendario.Applications.SAL;
using Rendario.Applications.SAL.SharedDataTypes;
using Xunit;
using ILayer = Rendario.Applications.Perseus.Plugin.Interfaces.ILayer;
using ILayerGroup = Rendario.Applications.Perseus.Plugin.Interfaces.ILayerGroup;

// Adapters keeps its directories in static fields, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Rendario.Applications.Perseus.Plugin.Services.Tests
{
    /// <summary>
    /// Each test starts the services as the application does: Adapters on the application, then
    /// Initialize(), then the plugin-facing interfaces.
    /// </summary>
    public class AdaptersTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so each test gets its own host,
        /// services and project.
        /// </summary>
        private readonly HostApplication application = new HostApplication();
        /// <summary>
        /// FileSystemLocation is what HostProjectWatcher.ResetTileLayer passes to TileLayer.Reset,
        /// read through the current project.
        /// </summary>
        private readonly PerseusProject project = new PerseusProject { DisplayName = "Project", Description = "Slides", FileSystemLocation = "/tmp/project" };

        public AdaptersTests()
        {
            // The project must be current before any reset, because ResetTileLayer reads
            // CurrentProject.FileSystemLocation and would throw on a null project.
            application.ProjectManager.CurrentProject = project;
            // The Adapters instance itself is not kept; the tests reach it only through its static
            // members.
            new Adapters(application).Initialize();
        }

        [Fact]
        public void Start_HandsOutOneAdapterPerObject()
        {
            // The test expects a second CreateAdapter call for the same layer to return the very
            // same adapter object, carrying the layer's Guid.
            var tileLayer = new TileLayer(2, 2);

            ITileLayer view = Adapters.CreateAdapter(tileLayer);

            Assert.Same(view, Adapters.CreateAdapter(tileLayer));
            Assert.Equal(tileLayer.Guid, view.Guid);
        }

        [Fact]
        public void LayerView_GivesEachLayerOneAdapterOfItsKind()
        {
            var tileLayer = new TileLayer(1, 1);
            // The array holds one layer of each kind. Because it is typed Project.ILayer, every
            // call goes to the general overload, which must pick the adapter type from the runtime
            // type and give a plain LayerAdapter for a holder.
            Project.ILayer[] layers = { new LayerGroup(), tileLayer, new AnnotationLayer(), new HolderLayer() };

            ILayer[] views = layers.Select(layer => Adapters.CreateAdapter(layer)).ToArray();

            Assert.IsAssignableFrom<ILayerGroup>(views[0]);
            Assert.IsAssignableFrom<ITileLayer>(views[1]);
            Assert.IsAssignableFrom<IAnnotationLayer>(views[2]);
            Assert.IsType<LayerAdapter>(views[3]);
            Assert.Same(views[1], Adapters.CreateAdapter(tileLayer));
            // Mapping the same layers a second time must give the same adapters in the same order.
            Assert.Equal(views, layers.Select(layer => Adapters.CreateAdapter(layer)));
        }

        [Fact]
        public void LayerView_SettingsReachTheLayerAndChangesComeFromTheAdapter()
        {
            var layer = new HolderLayer();
            // The cast picks the general layer overload; CreateAdapter on a HolderLayer typed as
            // such returns the holder itself, as HolderAndFiducial_ArePassedThrough shows.
            ILayer view = Adapters.CreateAdapter((Project.ILayer)layer);
            var senders = new List<object>();
            var names = new List<string>();
            // Senders and names are both collected to check the order of the notifications and
            // that each one came from the adapter, not from the layer.
            view.PropertyChanged += (sender, e) => { senders.Add(sender); names.Add(e.PropertyName); };

            view.Opacity = 0.5;
            view.Visible = false;
            view.IsExpanded = true;
            view.IsSelected = true;
            view.Permissions = LayerPermission.Read | LayerPermission.Write;

            Assert.Equal(0.5, layer.Opacity);
            Assert.False(layer.Visible);
            Assert.True(layer.IsExpanded);
            Assert.True(layer.IsSelected);
            Assert.Equal(LayerPermission.Read | LayerPermission.Write, layer.Permissions);
            // One notification per setter, in the order the setters ran.
            Assert.Equal(new[] { "Opacity", "Visible", "IsExpanded", "IsSelected", "Permissions" }, names);
            Assert.All(senders, sender => Assert.Same(view, sender));
        }

        [Fact]
        public void LayerView_DisplayNameGoesThroughTheLayersManager()
        {
            var layer = new HolderLayer { DisplayName = "Holder" };
            ILayer view = Adapters.CreateAdapter((Project.ILayer)layer);

            // The host's LayersManagerService trims a given name, so "  Slide 1 " is stored as
            // "Slide 1".
            view.DisplayName = "  Slide 1 ";
            Assert.Equal("Slide 1", layer.DisplayName);

            // A blank name makes LayersManagerService return the layer's current name, so the name
            // stays "Slide 1".
            view.DisplayName = " ";
            Assert.Equal("Slide 1", view.DisplayName);
        }

        [Fact]
        public void GroupView_MirrorsTheGroupsLayersAsAdapters()
        {
            var tileLayer = new TileLayer(1, 1);
            var holder = new HolderLayer();
            var group = new LayerGroup { MetaDataLocation = "/tmp/project/group" };
            group.Layers.Add(tileLayer);
            // The group already holds the tile layer when its adapter is made.
            ILayerGroup view = Adapters.CreateAdapter(group);

            Assert.Same(Adapters.CreateAdapter(tileLayer), Assert.Single(view.Layers));

            // Adding and then removing after the adapter exists checks that view.Layers follows
            // later changes to group.Layers rather than a copy taken at creation.
            group.Layers.Add(holder);
            group.Layers.Remove(tileLayer);

            Assert.Same(Adapters.CreateAdapter((Project.ILayer)holder), Assert.Single(view.Layers));
            var pluginGuid = Guid.NewGuid();
            view.PluginGuid = pluginGuid;
            Assert.Equal(pluginGuid, group.PluginGuid);
            // MetaDataLocation is read through from the group.
            Assert.Equal("/tmp/project/group", view.MetaDataLocation);
        }

        [Fact]
        public void TileLayerView_SettingsGoThroughTheirConversions()
        {
            var layer = new TileLayer(4, 2);
            ITileLayer view = Adapters.CreateAdapter(layer);
            // TotalHfw and TotalVfw are expected to be finite even before the pixel sizes are set.
            Assert.True(double.IsFinite(view.TotalHfw.Metres) && double.IsFinite(view.TotalVfw.Metres));
            var rotations = new List<RotatedEventArgs>();
            // ScanRotationChanged is a settable delegate, so it is assigned and holds this one
            // handler.
            view.ScanRotationChanged = (sender, e) => { Assert.Same(view, sender); rotations.Add(e); };

            // The Y value is negative, to show that the sign carries over to the layer's stage
            // position.
            view.Origin = new Position(new Length(0.001), new Length(-0.002));
            view.ScanRotation = new Angle(0.5);
            // Overlaps are plain doubles on the view and Percentage values on the layer.
            view.HorizontalOverlap = 10;
            view.VerticalOverlap = 20;
            // The pixel sizes become the layer's ScanResolution.
            view.TilePixelWidth = 2000;
            view.TilePixelHeight = 1000;
            view.TileHfw = new Length(100e-6);
            view.Planes = 5;
            view.PlaneSpacing = new Length(1e-6);
            view.TimeFrames = 3;

            Assert.Equal(new StagePosition(0.001, -0.002), layer.GetTransformedOrigin());
            Assert.Equal(new Position(new Length(0.001), new Length(-0.002)), view.Origin);
            Assert.Equal(0.5, layer.ScanRotation.Radians);
            Assert.Equal(new Angle(0.5), Assert.Single(rotations).Angle);
            Assert.Equal((10.0, 20.0), (layer.OverlapHorizontal.Percent, layer.OverlapVertical.Percent));
            Assert.Equal((10.0, 20.0), (view.HorizontalOverlap, view.VerticalOverlap));
            Assert.Equal(new ScanResolution(2000, 1000), layer.ScanResolution);
            Assert.Equal(100e-6, layer.TileHfw.Metres);
            // TileVfw follows from the tile's aspect ratio: 100e-6 × 1000 / 2000 = 50e-6 m.
            Assert.Equal(50e-6, view.TileVfw.Metres, 12);
            // The total width counts each overlap once between neighbours: 100e-6 × (4 − 3 × 0.10)
            // = 370e-6 m for 4 columns at 10 percent.
            Assert.Equal(370e-6, view.TotalHfw.Metres, 12);
            // In the same way, 50e-6 × (2 − 1 × 0.20) = 90e-6 m for 2 rows at 20 percent.
            Assert.Equal(90e-6, view.TotalVfw.Metres, 12);
            Assert.Equal((5, 3), (layer.Planes, layer.TimeFrames));
            // Planes and TimeFrames are ints on the layer and uints on the view.
            Assert.Equal((5u, 3u), (view.Planes, view.TimeFrames));
            Assert.Equal(1e-6, layer.PlaneSpacing.Metres);

            // Setting the total solves back for the tile width: 740e-6 / 3.7 = 200e-6 m.
            view.TotalHfw = new Length(740e-6);
            Assert.Equal(200e-6, view.TileHfw.Metres, 12);
            Assert.Equal(740e-6, view.TotalHfw.Metres, 12);
        }

        [Fact]
        public void TileLayerView_IsLockedAsTheLockServiceSays()
        {
            var layer = new TileLayer(1, 1);
            ITileLayer view = Adapters.CreateAdapter(layer);
            // The host's LayerLockService has not locked the new layer's Guid, so the view reads
            // as unlocked.
            Assert.False(view.IsLocked);

            ((LayerLockService)application.ServiceContainer.GetService(typeof(ILayerLockService))).Lock(layer.Guid);

            // The lock was set on the service after the adapter was made, so IsLocked is expected
            // to ask the service on each read.
            Assert.True(view.IsLocked);
        }

        [Fact]
        public void TileLayerView_DraggedComesFromTheAdapterWithTheNewOrigin()
        {
            var layer = new TileLayer(1, 1);
            ITileLayer view = Adapters.CreateAdapter(layer);
            LayerDraggedEventArgs dragged = null;
            // The test expects the adapter, not the layer, as the sender of Dragged.
            view.Dragged = (sender, e) => { Assert.Same(view, sender); dragged = e; };

            // The drag is made on the layer itself, not through the view; the event's position and
            // the view's Origin must then match the new stage position.
            layer.Drag(new StagePosition(0.01, 0.02));

            Assert.Equal(new Position(new Length(0.01), new Length(0.02)), dragged.Position);
            Assert.Equal(dragged.Position, view.Origin);
        }

        [Fact]
        public void TileLayerView_ResizesAndCountsTheGrid()
        {
            var layer = new TileLayer(3, 2);
            ITileLayer view = Adapters.CreateAdapter(layer);
            // The tile at column 2, row 1 is kept to check that resizing leaves existing TileData
            // objects in place.
            TileData kept = layer.Tiles[2, 1];

            // A masked resize adds a column of empty slots: there are still 6 tiles, the grid is
            // sparse, and Tiles[3, 0] is null.
            view.ResizeWithMask(4, 2);

            Assert.Equal(6, view.CountTiles());
            Assert.True(view.IsSparse);
            Assert.Null(view.Tiles[3, 0]);
            Assert.Same(kept, layer.Tiles[2, 1]);

            // Resize fills the new row: 6 tiles plus 4 in row 2 makes 10, while column 3 stays
            // empty in rows 0 and 1.
            view.Resize(4, 3);

            Assert.Equal((4u, 3u), (view.Columns, view.Rows));
            Assert.Equal(10, view.CountTiles());
            Assert.Same(kept, layer.Tiles[2, 1]);

            // Cutting to 2 columns drops columns 2 and 3, including the empty slots. That leaves 2
            // × 3 = 6 tiles with none missing, so the grid is no longer sparse.
            view.Columns = 2;

            Assert.Equal(6, view.CountTiles());
            Assert.False(view.IsSparse);
            Assert.False(view.HasAcquiredTiles);

            layer.Tiles[0, 0].Acquired = true;

            // One of six tiles is acquired, giving 1 acquired and 5 left to acquire.
            Assert.Equal((1, 5), (view.CountAcquiredTiles(), view.CountTilesToAcquire()));
            Assert.True(view.HasAcquiredTiles);
            Assert.False(view.AllTilesAreAcquired);

            foreach (TileData tile in layer.Tiles)
            {
                tile.Acquired = true;
            }

            // AllTilesAreAcquired turns true only once every tile is acquired.
            Assert.True(view.AllTilesAreAcquired);
        }

        [Fact]
        public void TileLayerView_AnEmptyGridIsNotAllAcquired()
        {
            var layer = new TileLayer(0, 0);
            ITileLayer view = Adapters.CreateAdapter(layer);

            // A masked resize of an empty layer makes a 2 by 2 grid of empty slots: no tiles, and
            // sparse.
            view.ResizeWithMask(2, 2);

            Assert.Equal((0, 0), (view.CountTiles(), view.CountTilesToAcquire()));
            Assert.True(view.IsSparse);
            // With no tiles nothing is acquired, and AllTilesAreAcquired is expected to be false,
            // not vacuously true.
            Assert.False(view.AllTilesAreAcquired);
        }

        [Fact]
        public void TileLayerView_ResetsAcquisitionAndPlanes()
        {
            var layer = new TileLayer(2, 1);
            ITileLayer view = Adapters.CreateAdapter(layer);
            var progress = new List<double>();
            // e.Data carries the new progress value; the list records each notification in order.
            view.AcquisitionProgressChanged += (sender, e) => progress.Add(e.Data);

            view.SetPlaneInfo(1, "focus", new Length(2e-6));
            // With no depth given, the plane's Depth is null.
            view.SetPlaneInfo(2, "top");
            Assert.Equal(("focus", new Length(2e-6)), (view.GetPlaneInfo(1).Label, view.GetPlaneInfo(1).Depth));
            Assert.Same(view.GetPlaneInfo(2), view.PlaneInfos[2]);
            Assert.Null(view.GetPlaneInfo(2).Depth);

            layer.Tiles[0, 0].Acquired = true;
            // ResetPlane(1) is expected to clear acquisition on the layer and drop plane 1's info,
            // while plane 2's info stays.
            view.ResetPlane(1);

            Assert.False(view.HasAcquiredTiles);
            Assert.Null(view.GetPlaneInfo(1));
            Assert.NotNull(view.GetPlaneInfo(2));

            layer.Tiles[0, 0].Acquired = true;
            layer.Tiles[1, 0].Queued = true;
            layer.Tiles[1, 0].InProgress = true;
            view.AcquisitionProgress = 0.5;
            // Reset is expected to clear Acquired, Queued and InProgress on every tile and set the
            // progress to 0.
            view.Reset();

            Assert.All(layer.Tiles.Cast<TileData>(), tile => Assert.False(tile.Acquired || tile.Queued || tile.InProgress));
            Assert.Equal(0, view.AcquisitionProgress);

            view.AcquisitionProgress = 0.25;
            view.AcquisitionProgress = null;

            // The four notifications are 0.5 when set, 0 from Reset, 0.25 when set, and 0 again
            // when null is set.
            Assert.Equal(new[] { 0.5, 0, 0.25, 0 }, progress);
        }

        [Fact]
        public void TileLayerView_CreatesAddsMirrorsAndClearsChannels()
        {
            var layer = new TileLayer(1, 1);
            ITileLayer view = Adapters.CreateAdapter(layer);
            // The collection is taken once, before any channel exists, to show that it follows
            // later adds and clears.
            ReadOnlyObservableCollection<IChannelDefinition> channels = view.ChannelDefinitions;
            var changes = 0;
            ((INotifyCollectionChanged)channels).CollectionChanged += (sender, e) => changes++;
            Assert.Empty(channels);

            // CreateChannel(10, 200) is expected to give a ChannelDefinition whose histogram and
            // user range both run from 10 to 200; AddChannel then puts it on the layer.
            IChannelDefinition channel = view.CreateChannel(10, 200);
            view.AddChannel(channel);
            view.AddChannel(view.CreateChannel());

            Assert.Equal(layer.ChannelDefinitions, channels);
            Assert.Same(channel, channels[0]);
            Assert.NotEqual(0, changes);
            Histogram histogram = ((ChannelDefinition)channel).Histogram;
            Assert.Equal((10, 200), (histogram.MinPixelIntensity, histogram.MaxPixelIntensity));
            Assert.Equal((10, 200), (channel.UserMinPixelIntensity, channel.UserMaxPixelIntensity));

            view.ClearChannels();

            Assert.Empty(layer.ChannelDefinitions);
            Assert.Empty(channels);
            // A channel the adapter did not create, here PluginChannel, is refused with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => view.AddChannel(new PluginChannel()));
        }

        [Fact]
        public void Tiles_AreReachedByColumnAndRowAndInSequenceAndMapBack()
        {
            var layer = new TileLayer(2, 3);
            ITileLayer view = Adapters.CreateAdapter(layer);

            // Tiles is indexed column first: [1, 2] is column 1, row 2 of the 2-column, 3-row
            // layer.
            ITile tile = view.Tiles[1, 2];
            tile.InProgress = true;
            tile.Queued = true;
            tile.Acquired = true;

            Assert.Equal((1, 2, layer.Guid), (tile.Column, tile.Row, tile.TileLayerGuid));
            // The tile adapter from the view's grid is the same one CreateAdapter gives for the
            // TileData, and CreateAdapter on that adapter gives the TileData back.
            Assert.Same(tile, Adapters.CreateAdapter(layer.Tiles[1, 2]));
            Assert.Equal((true, true, true), (layer.Tiles[1, 2].InProgress, layer.Tiles[1, 2].Queued, layer.Tiles[1, 2].Acquired));
            Assert.Same(layer.Tiles[1, 2], Adapters.CreateAdapter(tile));
            // The view's Tiles must run in the same order as the layer's grid.
            Assert.Equal(layer.Tiles.Cast<TileData>(), view.Tiles.Select(each => Adapters.CreateAdapter(each)));
        }

        [Fact]
        public void Lifecycle_RemovingALayerOrAGroupDestroysItsAdapters()
        {
            var root = new LayerGroup();
            var group = new LayerGroup();
            var layer = new TileLayer(1, 1);
            root.Layers.Add(group);
            group.Layers.Add(layer);
            // Adapters for the root, the group, the layer and one tile all exist before any
            // removal.
            ILayerGroup rootView = Adapters.CreateAdapter(root);
            ILayerGroup groupView = Adapters.CreateAdapter(group);
            ITileLayer layerView = Adapters.CreateAdapter(layer);
            ITile tileView = layerView.Tiles[0, 0];
            var destroyed = new List<object>();
            groupView.Destroyed += (sender, e) => destroyed.Add(sender);
            layerView.Destroyed += (sender, e) => destroyed.Add(sender);
            tileView.Destroyed += (sender, e) => destroyed.Add(sender);

            // The layer is removed from its group first, then the group from the root, and each
            // removal raises the host's event.
            application.ProjectWatcher.RemoveLayer(group, layer);
            application.ProjectWatcher.RemoveLayer(root, group);

            // The tile's adapter is expected to be destroyed before its layer's, and the group's
            // last.
            Assert.Equal(new object[] { tileView, layerView, groupView }, destroyed);
            Assert.True(tileView.IsDestroyed && layerView.IsDestroyed && groupView.IsDestroyed);
            Assert.Empty(rootView.Layers);
            // Once destroyed, an adapter is no longer handed out; asking again makes a new one.
            Assert.NotSame(layerView, Adapters.CreateAdapter(layer));
            Assert.NotSame(groupView, Adapters.CreateAdapter(group));

            // The destroyed group adapter no longer follows its group's Layers.
            group.Layers.Add(new HolderLayer());
            Assert.Empty(groupView.Layers);
        }

        [Fact]
        public void Lifecycle_ADeletedTileLosesItsAdapterAndAResetMakesNewOnes()
        {
            var layer = new TileLayer(2, 1);
            ITileLayer view = Adapters.CreateAdapter(layer);
            TileData deletedTile = layer.Tiles[0, 0];
            ITile deleted = view.Tiles[0, 0];
            ITile other = view.Tiles[1, 0];
            var destroyed = new List<object>();
            deleted.Destroyed += (sender, e) => destroyed.Add(sender);
            other.Destroyed += (sender, e) => destroyed.Add(sender);

            // DeleteTile empties the grid slot and raises TileDeleted; only that tile's adapter is
            // expected to be destroyed.
            application.ProjectWatcher.DeleteTile(deletedTile);

            Assert.Equal(new object[] { deleted }, destroyed);
            Assert.Null(view.Tiles[0, 0]);
            Assert.NotSame(deleted, Adapters.CreateAdapter(deletedTile));

            layer.Tiles[1, 0].Acquired = true;
            // ResetTileLayer calls TileLayer.Reset with the project folder and raises
            // TileLayerReset. Every remaining tile adapter is then expected to be destroyed, while
            // the layer's adapter lives on.
            application.ProjectWatcher.ResetTileLayer(layer);

            Assert.Equal(new object[] { deleted, other }, destroyed);
            Assert.False(layer.Tiles[1, 0].Acquired);
            Assert.False(view.IsDestroyed);
            ITile renewed = view.Tiles[1, 0];
            Assert.NotSame(other, renewed);
            // The view hands out a fresh tile adapter that is equal to the old one but not the
            // same object.
            Assert.Equal(other, renewed);
        }

        [Fact]
        public void Lifecycle_ATileAskedForBeforeItsLayerIsStillTracked()
        {
            var layer = new TileLayer(1, 1);
            // The tile adapter is made before any adapter exists for its layer.
            ITile tile = Adapters.CreateAdapter(layer.Tiles[0, 0]);

            // Making the layer's adapter afterwards is expected to reuse the existing tile
            // adapter, so a later reset still reaches it.
            Assert.Same(tile, Adapters.CreateAdapter(layer).Tiles[0, 0]);

            application.ProjectWatcher.ResetTileLayer(layer);

            Assert.True(tile.IsDestroyed);
        }

        [Fact]
        public void AnnotationLayerView_ConvertsItsSettingsAndForwardsDragged()
        {
            var layer = new AnnotationLayer { TotalHfw = new Rendario.Types.Length(0.002), TotalVfw = new Rendario.Types.Length(0.001) };
            // The history holds a scale by 2, then a shift of 5 along X.
            layer.TransformHistory.Add(new Matrix(2, 0, 0, 2, 0, 0));
            layer.TransformHistory.Add(new Matrix(1, 0, 0, 1, 5, 0));
            IAnnotationLayer view = Adapters.CreateAdapter(layer);
            LayerDraggedEventArgs dragged = null;
            view.Dragged = (sender, e) => { Assert.Same(view, sender); dragged = e; };

            view.Color = Color.Red;
            view.FillOpacity = 0.3;
            view.Origin = new Position(new Length(0.003), new Length(0.004));
            view.Rotation = new Angle(0.1);
            view.StageRotation = new Angle(0.2);

            Assert.Equal((Color.Red, 0.3), (layer.Color, layer.FillOpacity));
            Assert.Equal(new StagePosition(0.003, 0.004), layer.StagePosition);
            Assert.Equal((0.1, 0.2), (layer.Rotation.Radians, layer.Angle.Radians));
            // Width and Height come from the layer's TotalHfw and TotalVfw.
            Assert.Equal((new Length(0.002), new Length(0.001)), (view.Width, view.Height));
            // The view's Transform is expected to be the product of the history in order. The stub
            // product applies the scale first, giving M11 = M22 = 2, and then the shift gives
            // OffsetX = 0 × 1 + 0 × 0 + 5 = 5.
            Assert.Equal(new Matrix(2, 0, 0, 2, 5, 0), view.Transform);

            layer.Drag(new StagePosition(0.01, 0.02));

            Assert.Equal(new Position(new Length(0.01), new Length(0.02)), dragged.Position);
            Assert.Equal(dragged.Position, view.Origin);
        }

        [Fact]
        public void AnnotationLayerView_AnEmptyHistoryIsTheIdentity()
        {
            // With no history, the transform is expected to be Matrix.Identity.
            Assert.Equal(Matrix.Identity, Adapters.CreateAdapter(new AnnotationLayer()).Transform);
        }

        [Fact]
        public void TemplateView_IsOnePerTemplateUntilTheTemplateIsRemoved()
        {
            var tileLayer = new TileLayer(1, 1);
            var template = new TileSetTemplate { DisplayName = "Grid", TileLayer = tileLayer };
            // The template is announced through the host's TemplateAdded before its adapter is
            // made.
            application.TileLayerManager.AddTemplate(template);
            ITileSetTemplate view = Adapters.CreateAdapter(template);
            var changes = new List<string>();
            view.PropertyChanged += (sender, e) => changes.Add(e.PropertyName);
            var destroyed = false;
            view.Destroyed += (sender, e) => destroyed = true;

            // On TileSetTemplate only DisplayName goes through SetProperty, so only that setter is
            // expected to raise PropertyChanged; SerializedPluginParameters is a plain property
            // and changes silently.
            view.DisplayName = "Mosaic";
            view.SerializedPluginParameters = "<grid/>";

            Assert.Same(view, Adapters.CreateAdapter(template));
            Assert.Equal((template.Guid, "Mosaic", "<grid/>"), (view.Guid, template.DisplayName, template.SerializedPluginParameters));
            Assert.Equal(new[] { "DisplayName" }, changes);
            // The template's TileLayer is handed out as the same adapter that CreateAdapter gives
            // for that layer.
            Assert.Same(Adapters.CreateAdapter(tileLayer), view.TileLayer);
            Assert.Same(template, Adapters.GetTemplateForAdapter(view));

            // Removing the template through the host raises TemplateRemoved. After that, the
            // adapter is expected to be destroyed and no longer map back.
            application.TileLayerManager.RemoveTemplate(template);

            Assert.True(destroyed && view.IsDestroyed);
            Assert.Null(Adapters.GetTemplateForAdapter(view));
            Assert.NotSame(view, Adapters.CreateAdapter(template));
        }

        [Fact]
        public void ProjectView_ReadsTheProject()
        {
            IProject view = Adapters.CreateAdapter(project);

            // The location changes after the adapter is made, so the view is expected to read the
            // live project, not a copy.
            project.FileSystemLocation = "/data/project";

            Assert.Equal(("Project", project.Guid, "Slides", "/data/project"), (view.DisplayName, view.Guid, view.Description, view.FileSystemLocation));
        }

        [Fact]
        public void PluginLayer_IsSeenAsAnApplicationLayerAndHandedOutAdaptersMapBack()
        {
            var pluginLayer = new PluginLayer();
            // A layer that the plugin made is wrapped the other way, as an application
            // Project.ILayer.
            Project.ILayer layer = Adapters.CreateAdapter(pluginLayer);
            object changedBy = null;
            layer.PropertyChanged += (sender, e) => changedBy = sender;

            // Unlike a name set through a layer adapter, this name is not trimmed on its way to
            // the plugin layer.
            layer.DisplayName = " Plugin ";
            layer.Opacity = 0.4;

            Assert.Equal((" Plugin ", 0.4), (pluginLayer.DisplayName, pluginLayer.Opacity));
            // PropertyChanged is expected to come from the plugin layer itself.
            Assert.Same(pluginLayer, changedBy);
            var holder = new HolderLayer();
            // Mapping a holder's adapter back gives the holder itself.
            Assert.Same(holder, Adapters.CreateAdapter(Adapters.CreateAdapter((Project.ILayer)holder)));
        }

        [Fact]
        public void PluginLimits_AreSeenAsApplicationLimits()
        {
            var limits = Adapters.CreateAdapter(new PluginLimits());

            // Each limit has a distinct number, so a swapped mapping would show. Lengths and
            // angles keep their numbers as metres and radians, and the overlaps become Percentage
            // values.
            Assert.Equal(new object[] { 1u, 2u, 3u, 4u, 5u }, new object[] { limits.ColumnsMin, limits.ColumnsMax, limits.RowsMin, limits.RowsMax, limits.TilesMax });
            Assert.Equal(new[] { 6.0, 7.0, 12.0, 13.0, 16.0, 17.0 }, new[] { limits.OriginMin, limits.OriginMax, limits.OriginZMin, limits.OriginZMax, limits.TileHfwMin, limits.TileHfwMax }.Select(length => length.Metres));
            Assert.Equal(new[] { 8.0, 9.0, 10.0, 11.0 }, new[] { limits.OriginRMin, limits.OriginRMax, limits.OriginTiltMin, limits.OriginTiltMax }.Select(angle => angle.Radians));
            Assert.Equal((14.0, 15.0), (limits.OverlapMin.Percent, limits.OverlapMax.Percent));
        }

        [Fact]
        public void HolderAndFiducial_ArePassedThrough()
        {
            var holder = new HolderLayer();
            var fiducial = new FiducialInfo();

            // Holders and fiducials get no adapter; the same object comes back.
            Assert.Same(holder, Adapters.CreateAdapter(holder));
            Assert.Same(fiducial, Adapters.CreateAdapter(fiducial));
        }

        [Fact]
        public void Getters_MapHandedOutAdaptersBackUntilTheLayerIsRemoved()
        {
            var group = new LayerGroup();
            var tileLayer = new TileLayer(1, 1);
            group.Layers.Add(tileLayer);
            ILayerGroup groupView = Adapters.CreateAdapter(group);
            ITileLayer tileLayerView = Adapters.CreateAdapter(tileLayer);

            Assert.Same(group, Adapters.GetLayerForAdapter(groupView));
            Assert.Same(tileLayer, Adapters.GetTileLayerForAdapter(tileLayerView));
            // A null adapter maps to null.
            Assert.Null(Adapters.GetTileLayerForAdapter((ITileLayer)null));

            application.ProjectWatcher.RemoveLayer(group, tileLayer);

            // After the removal, the adapter that was handed out maps to nothing.
            Assert.Null(Adapters.GetTileLayerForAdapter(tileLayerView));
        }

        /// <summary>
        /// An IChannelDefinition implemented outside the application, used for the refusal in the
        /// channel test.
        /// </summary>
        private class PluginChannel : IChannelDefinition
        {
            public UInt16 UserMinPixelIntensity { get; set; }
            public UInt16 UserMaxPixelIntensity { get; set; }
        }

        /// <summary>
        /// A layer that a plugin made itself; it tells of a new name.
        /// </summary>
        private class PluginLayer : ILayer
        {
            private string displayName;

            public string DisplayName
            {
                get { return displayName; }
                set
                {
                    displayName = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DisplayName)));
                }
            }

            public Guid Guid { get; } = Guid.NewGuid();
            public bool IsExpanded { get; set; }
            public bool IsSelected { get; set; }
            public double Opacity { get; set; }
            public bool Visible { get; set; }
            public LayerPermission Permissions { get; set; }
            public bool IsDestroyed { get; set; }
            /// <summary>
            /// Handlers added to Destroyed are discarded; the tests never destroy this layer.
            /// </summary>
            public event EventHandler Destroyed { add { } remove { } }
            public event PropertyChangedEventHandler PropertyChanged;
        }

        /// <summary>
        /// The numbers 1 to 17 are all distinct, so each property can be matched to the application
        /// limit it lands in.
        /// </summary>
        private class PluginLimits : ITileLayerLimits
        {
            public uint ColumnsMin { get; } = 1;
            public uint ColumnsMax { get; } = 2;
            public uint RowsMin { get; } = 3;
            public uint RowsMax { get; } = 4;
            public uint TilesMax { get; } = 5;
            public Length OriginMin { get; } = new Length(6);
            public Length OriginMax { get; } = new Length(7);
            public Angle OriginRMin { get; } = new Angle(8);
            public Angle OriginRMax { get; } = new Angle(9);
            public Angle OriginTiltMin { get; } = new Angle(10);
            public Angle OriginTiltMax { get; } = new Angle(11);
            public Length OriginZMin { get; } = new Length(12);
            public Length OriginZMax { get; } = new Length(13);
            public double OverlapMin { get; } = 14;
            public double OverlapMax { get; } = 15;
            public Length TileHfwMin { get; } = new Length(16);
            public Length TileHfwMax { get; } = new Length(17);
        }
    }
}
