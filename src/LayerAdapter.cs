/*
 * Presents a project layer to plugins through the plugin ILayer interface. Each property is
 * forwarded to the project layer, and its PropertyChanged events are relayed with the adapter as
 * sender. The project layer is held only through a WeakReference, so Layer returns null once it is
 * collected, and the forwarding members then throw. Destruction is signalled from outside:
 * LayerDestroyed sets the flag behind IsDestroyed and then calls the virtual OnDestroyed, which
 * raises Destroyed and which subclasses extend. Equality means wrapping the same project layer
 * instance.
 */
using System;

using perseusBase = Rendario.Applications.Perseus.Base.Interfaces;
using System.ComponentModel;
using Rendario.Applications.Perseus.Project;
using Rendario.Applications.Perseus.Base;
using Rendario.Applications.Perseus.Plugin.Interfaces.Services;
using Rendario.Applications.Perseus.Plugin.Interfaces;
using Rendario.Applications.Perseus.Plugin.Adapters;

namespace Rendario.Applications.Perseus.Plugin.Services
{
    public class LayerAdapter : Plugin.Interfaces.ILayer, IEquatable<Project.ILayer>, IEquatable<Plugin.Interfaces.ILayer>
    {
        /// <summary>
        /// In this class the service is used only by the DisplayName setter, to vet a requested
        /// name.
        /// </summary>
        protected ILayersManagerService layersManagerService;
        public LayerAdapter( Project.ILayer layer, ILayersManagerService layersManagerService )
        {
            this.layersManagerService = layersManagerService;
            layerDestroyed = false;
            // The weak reference alone does not keep the project layer alive. However, the
            // subscription on the next line makes the layer hold a delegate to this adapter, so
            // the adapter stays reachable as long as the layer is.
            layerRef = new WeakReference( layer );

            layer.PropertyChanged += new PropertyChangedEventHandler( Layer_PropertyChanged );

        }

        private bool layerDestroyed = false;
        private WeakReference layerRef;
        /// <summary>
        /// Replaces the sender with the adapter so plugin listeners never see the project layer,
        /// and passes the arguments through unchanged. Copying the event to a local first avoids a
        /// null call if the last handler is removed between the check and the call.
        /// </summary>
        void Layer_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            var hostedEvent = PropertyChanged;
            if ( hostedEvent != null )
            {
                hostedEvent( this, e );
            }
        }
        /// <summary>
        /// The flag is set before OnDestroyed runs, so Destroyed handlers already see IsDestroyed
        /// as true. The property-change subscription and the weak reference are left as they are.
        /// </summary>
        public void LayerDestroyed()
        {
            layerDestroyed = true;
            OnDestroyed();
        }

        public Project.ILayer Layer
        {
            get
            {
                return layerRef.Target as Project.ILayer;
            }
        }

        public string DisplayName
        {
            get
            {
                return Layer.DisplayName;
            }
            set
            {
                // The name actually stored is whatever the service returns, which may differ from
                // the value the caller passed.
                var displayName = layersManagerService.VerifyLayerDisplayName(this, value);
                Layer.DisplayName = displayName;
            }
        }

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

        public bool IsDestroyed
        {
            get
            {
                return layerDestroyed;
            }
        }

        public event EventHandler Destroyed;

        protected virtual void OnDestroyed()
        {
            var hosted = Destroyed;
            if ( hosted != null )
            {
                hosted( this, EventArgs.Empty );
            }
        }



        public event PropertyChangedEventHandler PropertyChanged;

        public perseusBase.LayerPermission Permissions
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

        /// <summary>
        /// Only another LayerAdapter can be equal, and only when both wrap the same project layer
        /// instance. If both wrapped layers have been collected, both Layer values are null and the
        /// two adapters compare equal.
        /// </summary>
        public override bool Equals( object obj )
        {
            if ( obj == null )
            {
                return false;
            }
            if ( ReferenceEquals( this, obj ) )
            {
                return true;
            }

            var other = obj as LayerAdapter;
            if ( other == null )
            {
                return false;
            }

            return ReferenceEquals( other.Layer, this.Layer );
        }


        public bool Equals( Plugin.Interfaces.ILayer other )
        {
            if ( other == null )
            {
                return false;
            }
            if ( ReferenceEquals( this, other ) )
            {
                return true;
            }

            var otherAdapter = other as LayerAdapter;
            if ( otherAdapter == null )
            {
                return false;
            }
            return ReferenceEquals( otherAdapter.Layer, this.Layer );
        }
        /// <summary>
        /// Lets an adapter be compared directly with a project layer: the result is true only when
        /// it wraps that exact instance.
        /// </summary>
        public bool Equals( Project.ILayer other )
        {
            if ( other == null )
            {
                return false;
            }
            return ReferenceEquals( Layer, other );
        }

        /// <summary>
        /// Uses the wrapped layer's hash so that adapters that are equal by the methods above hash
        /// alike. It throws once the layer has been collected.
        /// </summary>
        public override int GetHashCode()
        {
            return Layer.GetHashCode();
        }

        /// <summary>
        /// ReferenceEquals covers the case where both sides are null. A null left side with a
        /// non-null right side gives false, and everything else goes to Equals(ILayer). This
        /// overload is only chosen when the left operand's static type is LayerAdapter.
        /// </summary>
        public static bool operator ==( LayerAdapter x, Plugin.Interfaces.ILayer y )
        {
            if ( ReferenceEquals( x, y ) )
            {
                return true;
            }
            if ( ReferenceEquals( x, null ) )
            {
                return false;
            }
            return x.Equals( y );
        }
        public static bool operator !=( LayerAdapter x, Plugin.Interfaces.ILayer y )
        {
            return !( x == y );
        }




    }
}
