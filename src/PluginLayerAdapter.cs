/*
 * Works in the opposite direction to LayerAdapter: it wraps a plugin ILayer so it can stand where
 * a project ILayer is expected. Every property get and set is forwarded straight to the plugin
 * layer. The plugin layer is held strongly, and its PropertyChanged events are relayed with the
 * original sender kept, so listeners see the plugin layer rather than this adapter.
 */
using System;
using Rendario.Applications.Perseus.Plugin.Interfaces;
using Rendario.Applications.Perseus.Base;
using Rendario.Applications.Perseus.Project;
using Rendario.Applications.Perseus.Interfaces;
using Rendario.Applications.Perseus.Base.Interfaces;
using System.ComponentModel;


namespace Rendario.Applications.Perseus.Plugin.Services
{
    class PluginLayerAdapter : Project.ILayer
    {
        private Plugin.Interfaces.ILayer Layer { get; set; }
        public PluginLayerAdapter( Plugin.Interfaces.ILayer layer )
            
        {
            Layer = layer;
            // After this subscription, the plugin layer's event holds a delegate to this adapter,
            // keeping the adapter reachable as long as the plugin layer is.
            Layer.PropertyChanged += new PropertyChangedEventHandler( Layer_PropertyChanged );

        }

        /// <summary>
        /// Unlike LayerAdapter, this keeps the incoming sender. Copying the event to a local guards
        /// against a handler being removed between the check and the call.
        /// </summary>
        void Layer_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            var hostedEvent = PropertyChanged;
            if ( hostedEvent != null )
            {
                hostedEvent( sender, e );
            }
        }

        public string DisplayName
        {
            get
            {
                return Layer.DisplayName;
            }
            // The value is passed on unchanged. If the plugin layer is a LayerAdapter, its own
            // setter then runs the name through the layers manager.
            set
            {
                Layer.DisplayName = value;
            }
        }

        /// <summary>
        /// Read-only, since the identifier comes from the wrapped plugin layer.
        /// </summary>
        public Guid Guid
        {
            get
            {
                return Layer.Guid;
            }
        }

        public bool IsExpanded
        {
            get
            {
                return Layer.IsExpanded;
            }
            set
            {
                Layer.IsExpanded = value;
            }
        }

        public bool IsSelected
        {
            get
            {
                return Layer.IsSelected;
            }
            set
            {
                Layer.IsSelected = value;
            }
        }

        public double Opacity
        {
            get
            {
                return Layer.Opacity;
            }
            set
            {
                Layer.Opacity = value;
            }
        }

        public bool Visible
        {
            get
            {
                return Layer.Visible;
            }
            set
            {
                Layer.Visible = value;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public LayerPermission Permissions
        {
            get
            {
                return Layer.Permissions;
            }
            set
            {
                Layer.Permissions = value;
            }
        }
    }
}
