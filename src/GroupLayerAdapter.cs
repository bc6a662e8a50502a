/*
 * Wraps a project layer group so plugins see it as a group layer with a live list of child
 * adapters. The list is private and observable, and callers only get a read-only view of it. The
 * list is rebuilt whenever the project group's child collection raises CollectionChanged. The
 * constructor subscribes before the first fill, and OnDestroyed unsubscribes before the base class
 * raises Destroyed.
 */
using System;
using Rendario.Applications.Perseus.Plugin.Services;
using perseusProject=Rendario.Applications.Perseus.Project;
using Rendario.Applications.Perseus.Plugin.Interfaces;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Rendario.Applications.Perseus.Plugin.Interfaces.Services;


namespace Rendario.Applications.Perseus.Plugin.Services
{
    class GroupLayerAdapter : LayerAdapter, ILayerGroup
    {
        /// <summary>
        /// Public field holding the same instance that Layers returns, so plugin code can observe
        /// changes to the children but cannot add or remove any.
        /// </summary>
        public ReadOnlyObservableCollection<ILayer> readOnlyLayers;
        private ObservableCollection<ILayer> layers;
        /// <summary>
        /// The `as` cast yields null if the wrapped layer is not a group or has been collected, and
        /// every member that uses it then throws NullReferenceException.
        /// </summary>
        private perseusProject.ILayerGroup LayerGroup
        {
            get
            {
                return this.Layer as perseusProject.ILayerGroup;
            }
        }

        public GroupLayerAdapter( perseusProject.ILayer layer, ILayersManagerService layersManagerService )
            : base( layer, layersManagerService )
        {
            layers = new ObservableCollection<ILayer>();
            readOnlyLayers = new ReadOnlyObservableCollection<ILayer>( layers );
            LayerGroup.Layers.CollectionChanged +=new NotifyCollectionChangedEventHandler(LayerGroup_Layers_CollectionChanged);
            RefreshLayers();
        }

        public Guid PluginGuid
        {
            get
            {
                return LayerGroup.PluginGuid;
            }
            set
            {
                LayerGroup.PluginGuid = value;
            }
        }

        public string MetaDataLocation 
        { 
            get
            {
                return LayerGroup.MetaDataLocation;
            }
        }

        public ReadOnlyObservableCollection<ILayer> Layers
        {
            get 
            {
                return readOnlyLayers;
            }
        }

        /// <summary>
        /// Every change kind (add, remove, move, reset) causes a full rebuild, so the event
        /// arguments are not used.
        /// </summary>
        private void LayerGroup_Layers_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            RefreshLayers();
        }

        protected override void OnDestroyed()
        {
            // A new delegate instance still removes the handler added in the constructor, because
            // delegates compare equal by target and method.
            LayerGroup.Layers.CollectionChanged -= new NotifyCollectionChangedEventHandler( LayerGroup_Layers_CollectionChanged );
            base.OnDestroyed();
        }
        

        /// <summary>
        /// Clears and refills with each child's cached adapter, so observers see a reset followed
        /// by one add per child.
        /// </summary>
        private void RefreshLayers()
        {

            layers.Clear();
            foreach ( var layer in LayerGroup.Layers )
            {
                layers.Add(Adapters.CreateAdapter(layer));
            }
        }
    }
}
