/*
 * Maps the host application's project objects (layers, groups, tiles, templates, projects) to the
 * adapter objects handed to plugins, and maps adapters back again. The static creators forward to
 * directory objects kept in static fields, so an Adapters instance must be constructed and
 * Initialize called before any of them is used. LayersDirectory keeps one record per requested
 * project layer. Each record holds only a weak reference to its adapter, so a plugin keeping the
 * adapter sees a stable identity, while an adapter nobody keeps can be collected and rebuilt on
 * demand. Project watcher events for removed layers and groups, and for deleted or reset tiles,
 * drop records and tell live adapters they are destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Rendario.Applications.Perseus.Interfaces;
using Rendario.Applications.Perseus.Plugin.Interfaces;
using Rendario.Applications.Perseus.Plugin.Interfaces.Services;
using Rendario.Applications.Perseus.Project;
using Rendario.Applications.Perseus.Plugin.Adapters;
using ILayer = Rendario.Applications.Perseus.Plugin.Interfaces.ILayer;
using ILayerGroup = Rendario.Applications.Perseus.Plugin.Interfaces.ILayerGroup;

namespace Rendario.Applications.Perseus.Plugin.Services
{
    /// <summary>
    /// Each CreateAdapter overload is chosen by the compile-time type of its argument, so callers
    /// must pass the declared type they want converted.
    /// </summary>
    public class Adapters
    {
        #region Member data
        /// <summary>
        /// Static so the static creators can reach it; constructing another Adapters instance
        /// replaces the directory for every caller.
        /// </summary>
        private static LayersDirectory layersDirectory;
        /// <summary>
        /// Shared the same way as the layers directory and used for template lookups in both
        /// directions.
        /// </summary>
        private static TemplatesDirectory templatesDirectory;
        #endregion

        #region Constructor/Initialization
        /// <summary>
        /// Only creates the directories; they cannot fetch services or receive project events until
        /// Initialize runs.
        /// </summary>
        public Adapters(IPerseusApplication application)
        {
            layersDirectory = new LayersDirectory(application);
            templatesDirectory = new TemplatesDirectory(application);
        }

        /// <summary>
        /// Must run once the application's service container and project watcher are available,
        /// since the layers directory fetches services and subscribes to events here.
        /// </summary>
        public void Initialize()
        {
            layersDirectory.Initialize();
            templatesDirectory.Initialize();
        }
        #endregion

        #region Static creators
        /// <summary>
        /// The holder is returned as is, with no directory lookup or caching.
        /// </summary>
        public static IHolderInfo CreateAdapter(HolderLayer holder)
        {
            return holder;
        }

        public static IFiducialInfo CreateAdapter(FiducialInfo fiducial)
        {
            return fiducial;
        }

        public static ITileSetTemplate CreateAdapter(TileSetTemplate template)
        {
            if (template == null)
                return null;
            // Goes through the templates directory so the same template is matched with its
            // registered adapter.
            return templatesDirectory.GetAdapter(template);
        }


        public static IProject CreateAdapter(PerseusProject perseusProject)
        {
            if (perseusProject == null)
                return null;

            // A new ProjectAdapter is built on every call, so two calls for the same project
            // return distinct objects.
            return new ProjectAdapter(perseusProject);
        }

        /// <summary>
        /// Converts a plugin-side layer back into a project layer.
        /// </summary>
        public static Project.ILayer CreateAdapter(ILayer layer)
        {
            if (layer == null)
                return null;

            //See if an adapter already exists for this layer
            Project.ILayer existing = layersDirectory.GetLayerForAdapter(layer);
            // A match means the object round-trips to its original project layer instead of being
            // wrapped a second time; otherwise a new PluginLayerAdapter is built on each call,
            // uncached.
            if (existing != null)
                return existing;

            //Create an adapter for a plugin layer
            return new PluginLayerAdapter(layer);
        }

        public static ITile CreateAdapter(TileData tile)
        {
            if (tile == null)
                return null;

            // Repeated calls for the same tile return the same adapter for as long as something
            // keeps that adapter alive.
            return layersDirectory.GetAdapter(tile);
        }

        public static TileData CreateAdapter(ITile tile)
        {
            if (tile == null)
                return null;

            // The tile must be a TileAdapter; any other ITile implementation makes the cast inside
            // the directory throw InvalidCastException.
            return layersDirectory.GetTileForAdapter(tile);
        }

        public static ITileLayer CreateAdapter(TileLayer tileLayer)
        {
            if (tileLayer == null)
                return null;

            return layersDirectory.GetAdapter(tileLayer);
        }

        public static ILayerGroup CreateAdapter(Project.ILayerGroup layerGroup)
        {
            if (layerGroup == null)
                return null;

            return layersDirectory.GetAdapter(layerGroup);
        }

        public static ILayer CreateAdapter(Project.ILayer layer)
        {
            if (layer == null)
                return null;

            return layersDirectory.GetAdapter(layer);
        }

        public static IAnnotationLayer CreateAdapter(AnnotationLayer layer)
        {
            if (layer == null)
                return null;

            return layersDirectory.GetAdapter(layer);
        }

        /// <summary>
        /// Not cached: each call wraps the limits in a new PluginTileLayerLimitsAdapter.
        /// </summary>
        public static Rendario.Applications.Perseus.Interfaces.ITileLayerLimits CreateAdapter(Rendario.Applications.Perseus.Plugin.Interfaces.ITileLayerLimits limits)
        {
            if (limits == null)
                return null;
            
            return new PluginTileLayerLimitsAdapter(limits);
        }

        #endregion

        #region Getters
        
        public static TileLayer GetTileLayerForAdapter(ITileLayer tileLayerAdapter)
        {
            if (tileLayerAdapter == null)
                return null;

            // Returns null when the adapter was not handed out by the directory, or when the
            // matching record's layer is not a TileLayer.
            return layersDirectory.GetLayerForAdapter(tileLayerAdapter) as TileLayer;
        }

        public static LayerGroup GetLayerForAdapter(ILayerGroup layerGroup)
        {
            if (layerGroup == null)
                return null;

            // Same reverse lookup; the cast yields null if the matching layer is not a LayerGroup.
            return layersDirectory.GetLayerForAdapter(layerGroup) as LayerGroup;
        }

        public static TileSetTemplate GetTemplateForAdapter(ITileSetTemplate templateAdapter)
        {
            if (templateAdapter == null)
                return null;

            return templatesDirectory.GetTemplateForAdapter(templateAdapter);
        }

        #endregion
    }


    /// <summary>
    /// This class associates bootstrap layers with adapters (and vice-versa) for the plugin system
    /// and perseus.bootstrap.  It also manages the adapter references for TileData objects which
    /// are easier to manage here since we need the parent TileLayer for the adapter.
    /// </summary>
    class LayersDirectory
    {
        #region Member data

        private IPerseusApplication application;
        /// <summary>
        /// Null until Initialize runs; a record created before that keeps the null it was given.
        /// </summary>
        private ILayersManagerService layersManagerService;
        private ILayerLockService layerLockService;
        /// <summary>
        /// Keyed by the project layer object, which is held strongly, while each record holds its
        /// adapter only weakly. Entries are added on first request and removed only by the
        /// LayerRemoved and GroupRemoved handlers. The dictionary is also the lock for all
        /// directory access.
        /// </summary>
        private Dictionary<Rendario.Applications.Perseus.Project.ILayer, LayerRecord> registeredLayers =
            new Dictionary<Rendario.Applications.Perseus.Project.ILayer, LayerRecord>();
        #endregion

        #region Constructor/Initialization

        public LayersDirectory(IPerseusApplication application)
        {
            this.application = application;
        }

        public void Initialize()
        {
            // The service container is cast to IServiceFactory to reach the generic GetService.
            this.layersManagerService = ((IServiceFactory)application.ServiceContainer).GetService<ILayersManagerService>();
            this.layerLockService = ((IServiceFactory)application.ServiceContainer).GetService<ILayerLockService>();


            // Listen for project events
            application.ProjectWatcher.LayerRemoved += new EventHandler<LayerRemovedEventArgs>(ProjectWatcher_LayerRemoved);
            application.ProjectWatcher.GroupRemoved += new EventHandler<GroupRemovedEventArgs>(ProjectWatcher_GroupRemoved);
            application.ProjectWatcher.TileLayerResized += new EventHandler<TileLayerResizedEventArgs>(ProjectWatcher_TileLayerResized);
            application.ProjectWatcher.TileLayerReset += new EventHandler<TileLayerResetEventArgs>(ProjectWatcher_TileLayerReset);
            application.ProjectWatcher.TileDeleted += new EventHandler<TileDeletedEventArgs>(ProjectWatcher_TileDeleted);
        }

        #endregion

        #region Event handlers
        /// <summary>
        /// Holds the directory lock and then takes the record's tile lock inside DisableTile. Every
        /// method here takes these locks in the same order: directory, then record, then tiles.
        /// </summary>
        void ProjectWatcher_TileDeleted(object sender, TileDeletedEventArgs e)
        {
            lock (registeredLayers)
            {
                //Handle tile deletion only if the layer has been requested.
                if(registeredLayers.ContainsKey(e.TileLayer))
                {
                    TileLayerRecord layerRecord = registeredLayers[e.TileLayer] as TileLayerRecord; 
                    layerRecord.DisableTile(e.Tile);
                }
            }
        }

        void ProjectWatcher_TileLayerReset(object sender, TileLayerResetEventArgs e)
        {
            lock (registeredLayers)
            {
                //Handle tile layer reset only if the layer has been requested.
                if (registeredLayers.ContainsKey(e.TileLayer))
                {
                    TileLayerRecord layerRecord = registeredLayers[e.TileLayer] as
                        TileLayerRecord;
                    // Every tile adapter of the layer is marked destroyed and forgotten, but the
                    // layer record and its layer adapter stay registered.
                    layerRecord.DisableTiles();
                }
            }
        }

        void ProjectWatcher_TileLayerResized(object sender, TileLayerResizedEventArgs e)
        {
            
        }

        void ProjectWatcher_GroupRemoved(object sender, GroupRemovedEventArgs e)
        {
            lock (registeredLayers)
            {
                if (registeredLayers.ContainsKey(e.LayerGroup))
                {
                    LayerRecord layerRecord = registeredLayers[e.LayerGroup];
                    // Removed before Disable, so a later request for the same group builds a fresh
                    // record and adapter instead of returning the destroyed one.
                    registeredLayers.Remove(e.LayerGroup);
                    layerRecord.Disable();
                }
            }
        }

        void ProjectWatcher_LayerRemoved(object sender, LayerRemovedEventArgs e)
        {
            lock (registeredLayers)
            {
                if (registeredLayers.ContainsKey(e.Layer))
                {
                    LayerRecord layerRecord = registeredLayers[e.Layer];
                    // Same order as for groups; for a tile layer record, Disable also destroys the
                    // tile adapters it handed out.
                    registeredLayers.Remove(e.Layer);
                    layerRecord.Disable();
                }
            }
        }

        #endregion

        #region Getters
        /// <summary>
        /// Registers a TileLayerRecord on the first request for this layer; later calls reuse it.
        /// </summary>
        public ITileLayer GetAdapter(TileLayer tileLayer)
        {
            lock (registeredLayers)
            {
                if (!registeredLayers.ContainsKey(tileLayer))
                {
                    //Create new layer
                    PerseusProject project = application.ProjectManager.CurrentProject;
                    // The record keeps the project that is current at this moment and passes it to
                    // every tile layer adapter it creates later.
                    TileLayerRecord layerRecord = new TileLayerRecord(this.layersManagerService,
                        this.layerLockService, project);
                    layerRecord.TileLayer = tileLayer;
                    registeredLayers.Add(tileLayer, layerRecord);
                }

                return (registeredLayers[tileLayer] as TileLayerRecord).LayerAdapter as ITileLayer;
            }
        }

        public ITile GetAdapter(TileData tile)
        {
            lock (registeredLayers)
            {
                // Tiles are registered under their parent layer's record, so resetting or removing
                // that layer reaches every tile adapter handed out for it.
                TileLayer tileLayer = tile.TileLayer;

                if (!registeredLayers.ContainsKey(tileLayer))
                {
                    //Create new tile layer
                    PerseusProject project = application.ProjectManager.CurrentProject;
                    TileLayerRecord layerRecord = new TileLayerRecord(this.layersManagerService,
                        this.layerLockService, project);
                    layerRecord.TileLayer = tileLayer;
                    registeredLayers.Add(tileLayer, layerRecord);
                }

                return (registeredLayers[tileLayer] as TileLayerRecord).GetTileAdapter(tile);
            }
        }

        public TileData GetTileForAdapter(ITile tile)
        {
            // Relies on the concrete TileAdapter to recover its TileData; no directory state is
            // consulted.
            return ((TileAdapter)tile).TileData;
        }

        public ILayerGroup GetAdapter(Rendario.Applications.Perseus.Project.ILayerGroup group)
        {
            lock (registeredLayers)
            {
                if (!registeredLayers.ContainsKey(group))
                {
                    LayerGroupRecord layerRecord = new LayerGroupRecord(this.layersManagerService);
                    layerRecord.LayerGroup = group;
                    registeredLayers.Add(group, layerRecord);
                }

                return (registeredLayers[group] as LayerGroupRecord).LayerAdapter as ILayerGroup;
            }
        }

        public IAnnotationLayer GetAdapter(AnnotationLayer annotationLayer)
        {
            lock (registeredLayers)
            {
                if (!registeredLayers.ContainsKey(annotationLayer))
                {
                    AnnotationLayerRecord layerRecord = new AnnotationLayerRecord(this.layersManagerService);
                    layerRecord.AnnotationLayer = annotationLayer;
                    registeredLayers.Add(annotationLayer, layerRecord);
                }

                return (registeredLayers[annotationLayer] as AnnotationLayerRecord).LayerAdapter as IAnnotationLayer;
            }
        }
        public ILayer GetAdapter(Project.ILayer layer)
        {
            // The type checks run outside the lock; each typed overload takes the lock itself.
            // Layer groups, tile layers and annotation layers are handed to their typed overloads
            // so they get specialised records.
            if (layer is LayerGroup)
                return GetAdapter(layer as LayerGroup);
            else if (layer is TileLayer)
                return GetAdapter(layer as TileLayer);
            else if (layer is AnnotationLayer)
                return GetAdapter(layer as AnnotationLayer);

            lock (registeredLayers)
            {
                if (!registeredLayers.ContainsKey(layer))
                {
                    // Any other kind of layer gets a plain LayerRecord whose adapter is a
                    // LayerAdapter.
                    LayerRecord layerRecord = new LayerRecord(this.layersManagerService);
                    layerRecord.Layer = layer;
                    registeredLayers.Add(layer, layerRecord);
                }
                return registeredLayers[layer].LayerAdapter;
            }
        }
        public Project.ILayer GetLayerForAdapter(ILayer adapter)
        {
            lock (registeredLayers)
            {
                // Linear scan by reference. Reading LayerAdapter on each record rebuilds any
                // adapter that had been collected, and a rebuilt adapter can never equal the one
                // passed in.
                LayerRecord layerRecord = registeredLayers.Values.FirstOrDefault(rec => rec.LayerAdapter == adapter);
                if (layerRecord != null)
                {
                    return layerRecord.Layer;
                }
                return null;
            }
        }
        #endregion

        #region Private classes
        /// <summary>
        /// Encapsulates an ILayer.
        /// </summary>
        class LayerRecord
        {
            //A WeakReference to the LayerAdapter that this Record keeps track of
            private WeakReference layerAdapterRef = new WeakReference(null, false);
            //The layer that we use to create hte LayerAdapter passed to the plugin system.
            private Project.ILayer layer;
            //Synchronization object
            protected Object syncObject = new Object();
            //Service provider
            protected ILayersManagerService layersManagerService;

            public LayerRecord(ILayersManagerService layersManagerService)
            {
                this.layersManagerService = layersManagerService;
            }

            public Project.ILayer Layer
            {
                get { return layer; }
                // Setting the same layer again keeps the cached adapter. A different layer gets a
                // new adapter at once, held only weakly, so it may be collected and rebuilt before
                // LayerAdapter is read.
                set
                {
                    lock (syncObject)
                    {
                        if (layer != value)
                        {
                            layer = value;
                            layerAdapterRef.Target = CreateAdapter(layer);
                        }
                    }
                }
            }

            /// <summary>
            /// Gets a reference to an adapter for the 'layer'.  Either reuses a cached layer adapter or
            /// creates a new one.
            /// </summary>
            public ILayer LayerAdapter
            {
                // The same instance comes back only while some caller keeps a strong reference to
                // it. Once it has been collected, a new one is created, so adapter identity is
                // stable only as long as someone holds the adapter.
                get
                {
                    lock (syncObject)
                    {
                        //No layer, no adapter
                        if (layer == null)
                            return null;

                        //Check for an exising adapter
                        ILayer layerAdapter = layerAdapterRef.Target as ILayer;

                        //No exising adapter, create one
                        if (layerAdapter == null)
                        {
                            layerAdapter = CreateAdapter(layer);
                            layerAdapterRef.Target = layerAdapter;
                        }

                        return layerAdapter;
                    }
                }
            }

            /// <summary>
            /// Only an adapter that is still alive is notified through LayerDestroyed, and it is
            /// expected to be a LayerAdapter. The weak reference is left as is, because the
            /// directory removes the record before calling this.
            /// </summary>
            public virtual void Disable()
            {
                lock (syncObject)
                {
                    ILayer layerAdapter = layerAdapterRef.Target as ILayer;

                    if (layerAdapter != null)
                    {
                        (layerAdapter as LayerAdapter).LayerDestroyed();
                    }
                }
            }

            /// <summary>
            /// Subclasses override this to build their specialised adapter; this base version
            /// builds a plain LayerAdapter.
            /// </summary>
            protected virtual ILayer CreateAdapter(Project.ILayer layer)
            {
                return new LayerAdapter(layer, layersManagerService);
            }
        }

        /// <summary>
        /// Encapsulates an ILayerGroup.
        /// </summary>
        class LayerGroupRecord : LayerRecord
        {
            public LayerGroupRecord(ILayersManagerService layersManagerService)
                : base(layersManagerService)
            {
            }

            public Project.ILayerGroup LayerGroup
            {
                get
                {
                    return this.Layer as Project.ILayerGroup;
                }
                set
                {
                    this.Layer = value;
                }
            }

            /// <summary>
            /// A layer that is not a group falls back to the base LayerAdapter.
            /// </summary>
            protected override ILayer CreateAdapter(Project.ILayer layer)
            {
                if (layer is Project.ILayerGroup)
                    return new GroupLayerAdapter(layer, layersManagerService);

                return base.CreateAdapter(layer);
            }

        }

        /// <summary>
        /// Encapuslates an ITileLayer.
        /// 
        /// Has a group of weak references to TileAdapter objects for tiles that it has
        /// handed out to the plugin system.
        /// </summary>
        class TileLayerRecord : LayerRecord
        {
            private readonly ILayerLockService layerLockService;
            /// <summary>
            /// Captured when the record is created and passed to every TileLayerAdapter it builds.
            /// </summary>
            private PerseusProject project;

            //A weak reference to the TileAdapter objects for each TileData object.
            private Dictionary<TileData, WeakReference> tileAdapterRefs = new Dictionary<TileData, WeakReference>();

            public TileLayerRecord(ILayersManagerService layersManagerService,
                ILayerLockService layerLockService, PerseusProject project)
                : base(layersManagerService)
            {
                this.layerLockService = layerLockService;
                this.project = project;
            }

            /// <summary>
            /// A layer that is not a TileLayer falls back to the base LayerAdapter.
            /// </summary>
            protected override ILayer CreateAdapter(Project.ILayer layer)
            {
                if (layer is TileLayer)
                    return new TileLayerAdapter(layer, project, layersManagerService, this.layerLockService);

                return base.CreateAdapter(layer);
            }

            public TileLayer TileLayer
            {
                get
                {
                    return this.Layer as TileLayer;
                }
                set
                {
                    this.Layer = value;
                }
            }

            /// <summary>
            /// Gets a reference to an adapter for the 'tile'.  Either reuses a cached tile adapter or
            /// creates a new one.
            /// </summary>
            public ITile GetTileAdapter(TileData tile)
            {
                // Locks the tile dictionary rather than syncObject, so tile requests do not wait
                // on the layer adapter lock.
                lock (tileAdapterRefs)
                {
                    TileAdapter tileAdapter;
                    if (tileAdapterRefs.ContainsKey(tile))
                    {
                        var weakRef = tileAdapterRefs[tile];
                        tileAdapter = weakRef.Target as TileAdapter;

                        //No existing adapter, create one
                        if (tileAdapter == null)
                        {
                            // The existing WeakReference keeps its dictionary slot and only gets a
                            // new target. For example, if a plugin drops its adapter for tile T
                            // and it is collected, the next call builds a new TileAdapter for T
                            // and stores it in the same WeakReference.
                            tileAdapter = new TileAdapter(tile);
                            weakRef.Target = tileAdapter;
                        }
                    }
                    else
                    {
                        tileAdapter = new TileAdapter(tile);
                        // The TileData key is held strongly until the tile is deleted or the layer
                        // is reset or removed.
                        tileAdapterRefs.Add(tile, new WeakReference(tileAdapter));
                    }
                    return tileAdapter;
                }
            }
            
            public TileData GetTileForAdapter(ITile tileAdapter)
            {
                // Same cast as the directory's lookup; the adapter must be a TileAdapter.
                return ((TileAdapter)tileAdapter).TileData;
            }

            public void DisableTiles()
            {
                lock (tileAdapterRefs)
                {
                    // Adapters already collected are skipped. The map is cleared afterwards, so
                    // later requests for the same tiles get fresh adapters.
                    foreach (WeakReference tileRef in tileAdapterRefs.Values)
                    {
                        TileAdapter tileAdapter = tileRef.Target as TileAdapter;

                        if (tileAdapter != null)
                            tileAdapter.TileDestroyed();
                    }
                    tileAdapterRefs.Clear();
                }
            }

            /// <summary>
            /// The entry is removed from the map once the adapter is marked destroyed. A tile that
            /// was never handed out is ignored.
            /// </summary>
            public void DisableTile(TileData tile)
            {
                lock (tileAdapterRefs)
                {
                    if (tileAdapterRefs.ContainsKey(tile))
                    {
                        WeakReference tileRef = tileAdapterRefs[tile];
                        TileAdapter tileAdapter = tileRef.Target as TileAdapter;

                        // An adapter that has already been collected has nothing to notify.
                        if (tileAdapter != null)
                            tileAdapter.TileDestroyed();
                        tileAdapterRefs.Remove(tile);
                    }
                }
            }


            /// <summary>
            /// Tile adapters are destroyed before the layer adapter, all under syncObject, with the
            /// tile dictionary locked inside it.
            /// </summary>
            public override void Disable()
            {
                lock (syncObject)
                {
                    DisableTiles();
                    base.Disable();
                }
            }
        }

        /// <summary>
        /// Encapsulates an AnnotationLayer.
        /// </summary>
        private class AnnotationLayerRecord : LayerRecord
        {
            public AnnotationLayerRecord(ILayersManagerService layersManagerService)
                : base(layersManagerService)
            {
            }

            /// <summary>
            /// A layer that is not an AnnotationLayer falls back to the base LayerAdapter.
            /// </summary>
            protected override ILayer CreateAdapter(Project.ILayer layer)
            {
                if(layer is AnnotationLayer)
                    return new Rendario.Applications.Perseus.Plugin.Adapters.AnnotationLayerAdapter(layer, this.layersManagerService);
                return base.CreateAdapter(layer);
            }

            /// <summary>
            /// Typed view of Layer; null when the stored layer is some other kind.
            /// </summary>
            public AnnotationLayer AnnotationLayer
            {
                get { return this.Layer as AnnotationLayer; }
                set { this.Layer = value; }
            }
        }
        #endregion
    }
}
