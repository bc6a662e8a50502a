// Stand-in for the host application (not rebuilt): a plain IPerseusApplication with the services,
// project manager, project watcher and tile layer manager that the plugin services use.
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using Rendario.Applications.Perseus.Base.Types;
using Rendario.Applications.Perseus.Interfaces;
using Rendario.Applications.Perseus.Plugin.Interfaces.Services;
using Rendario.Applications.Perseus.Project;

namespace Rendario.Applications.Perseus.Host
{
    public class HostApplication : IPerseusApplication
    {
        public HostApplication()
        {
            var services = new HostServiceContainer();
            services.AddService(typeof(ILayersManagerService), new LayersManagerService());
            services.AddService(typeof(ILayerLockService), new LayerLockService());
            ServiceContainer = services;
            ProjectManager = new HostProjectManager();
            ProjectWatcher = new HostProjectWatcher(ProjectManager);
            TileLayerManager = new HostTileLayerManager();
        }

        public IServiceContainer ServiceContainer { get; private set; }
        public HostProjectWatcher ProjectWatcher { get; private set; }
        public HostProjectManager ProjectManager { get; private set; }
        public HostTileLayerManager TileLayerManager { get; private set; }

        IProjectWatcher IPerseusApplication.ProjectWatcher { get { return ProjectWatcher; } }
        IProjectManager IPerseusApplication.ProjectManager { get { return ProjectManager; } }
        ITileLayerManager IPerseusApplication.TileLayerManager { get { return TileLayerManager; } }
    }

    public class HostServiceContainer : ServiceContainer, IServiceFactory
    {
        public T GetService<T>()
        {
            return (T)GetService(typeof(T));
        }
    }

    public class HostProjectManager : IProjectManager
    {
        public PerseusProject CurrentProject { get; set; }
    }

    /// <summary>
    /// Keeps layer names: a requested name is trimmed, and a blank one keeps the layer's name.
    /// </summary>
    public class LayersManagerService : ILayersManagerService
    {
        public string VerifyLayerDisplayName(Plugin.Interfaces.ILayer layer, string displayName)
        {
            return string.IsNullOrWhiteSpace(displayName) ? layer.DisplayName : displayName.Trim();
        }
    }

    /// <summary>
    /// A layer is locked once it is locked through this service.
    /// </summary>
    public class LayerLockService : ILayerLockService
    {
        private readonly HashSet<Guid> lockedLayers = new HashSet<Guid>();

        public ILayerLock this[Guid layerGuid]
        {
            get { return new LayerLock(lockedLayers.Contains(layerGuid)); }
        }

        public void Lock(Guid layerGuid)
        {
            lockedLayers.Add(layerGuid);
        }

        private class LayerLock : ILayerLock
        {
            public LayerLock(bool isLocked)
            {
                IsLocked = isLocked;
            }

            public bool IsLocked { get; private set; }
        }
    }

    /// <summary>
    /// Does the host's side of each project change, then tells of it.
    /// </summary>
    public class HostProjectWatcher : IProjectWatcher
    {
        private readonly HostProjectManager projectManager;

        public HostProjectWatcher(HostProjectManager projectManager)
        {
            this.projectManager = projectManager;
        }

        public event EventHandler<LayerRemovedEventArgs> LayerRemoved;
        public event EventHandler<GroupRemovedEventArgs> GroupRemoved;
        /// <summary>
        /// The services ignore resizes, and this stand-in resizes no layer, so it never raises it.
        /// </summary>
        event EventHandler<TileLayerResizedEventArgs> IProjectWatcher.TileLayerResized { add { } remove { } }
        public event EventHandler<TileLayerResetEventArgs> TileLayerReset;
        public event EventHandler<TileDeletedEventArgs> TileDeleted;

        public void RemoveLayer(Project.ILayerGroup group, Project.ILayer layer)
        {
            group.Layers.Remove(layer);
            if (layer is Project.ILayerGroup)
            {
                GroupRemoved?.Invoke(this, new GroupRemovedEventArgs((Project.ILayerGroup)layer));
            }
            else
            {
                LayerRemoved?.Invoke(this, new LayerRemovedEventArgs(layer));
            }
        }

        public void DeleteTile(TileData tile)
        {
            tile.TileLayer.Tiles[tile.Column, tile.Row] = null;
            TileDeleted?.Invoke(this, new TileDeletedEventArgs(tile));
        }

        public void ResetTileLayer(TileLayer tileLayer)
        {
            tileLayer.Reset(projectManager.CurrentProject.FileSystemLocation);
            TileLayerReset?.Invoke(this, new TileLayerResetEventArgs(tileLayer));
        }
    }

    public class HostTileLayerManager : ITileLayerManager
    {
        public event EventHandler<EventArgs<TileSetTemplate>> TemplateAdded;
        public event EventHandler<EventArgs<TileSetTemplate>> TemplateRemoved;

        public void AddTemplate(TileSetTemplate template)
        {
            TemplateAdded?.Invoke(this, new EventArgs<TileSetTemplate>(template));
        }

        public void RemoveTemplate(TileSetTemplate template)
        {
            TemplateRemoved?.Invoke(this, new EventArgs<TileSetTemplate>(template));
        }
    }
}
