/*
 * Extends LayerAdapter for annotation layers. The wrapped project layer is viewed as a
 * Project.AnnotationLayer, and its colour, fill opacity, placement and transform are exposed
 * through IAnnotationLayer. Geometry is converted on every access: ToBase when reading, and
 * ToSalPosition or ToRendarioType when writing. The constructor relays the annotation layer's
 * Dragged event to the adapter's own Dragged handler with the adapter as sender.
 */
using System;
using System.Linq;

using perseusBase = Rendario.Applications.Perseus.Base.Interfaces;
using Rendario.Applications.Perseus.Project;
using Rendario.Applications.Perseus.Base;
using Rendario.Applications.Perseus.Plugin.Interfaces;
using System.Windows.Media;
using Rendario.Applications.Perseus.Base.Types;
using Rendario.Applications.Perseus.Base.Types.Conversions;
using System.Drawing;
using Rendario.Applications.Perseus.Plugin.Interfaces.Services;
using Rendario.Applications.Perseus.Plugin.Services;


namespace Rendario.Applications.Perseus.Plugin.Adapters
{
    public class AnnotationLayerAdapter : LayerAdapter, IAnnotationLayer
    {
        public AnnotationLayerAdapter( Project.ILayer layer, ILayersManagerService layersManagerService )
            : base( layer, layersManagerService )
        {

            // If the wrapped layer is not an AnnotationLayer, this throws NullReferenceException
            // during construction. The anonymous delegate captures this and cannot be detached, so
            // the annotation layer keeps the adapter reachable.
            AnnotationLayer.Dragged += delegate( object sender, LayerDraggedEventArgs args )
            {
                // Dragged is a settable property rather than an event, so a plugin assigning it
                // replaces any earlier handler instead of adding one.
                var hostedEvent = Dragged;
                if ( hostedEvent != null )
                {
                    hostedEvent( this, args );
                }
            };
        }
        /// <summary>
        /// Null when the wrapped layer is of another type or has been collected, so the members
        /// below then throw.
        /// </summary>
        protected Project.AnnotationLayer AnnotationLayer 
        {
            get
            {
                return this.Layer as Project.AnnotationLayer;
            }
        }
        public Guid PluginGuid
        {
            get
            {
                return AnnotationLayer.PluginGuid;
            }
            set
            {
                AnnotationLayer.PluginGuid = value;
            }
        }

        public System.Drawing.Color Color
        {
            get
            {
                return AnnotationLayer.Color;
            }
            set
            {
                AnnotationLayer.Color = value;
            }
        }

        /// <summary>
        /// Width and Height are read-only, taken from the layer's total HFW and VFW respectively.
        /// </summary>
        public Length Width
        {
            get
            {
                return AnnotationLayer.TotalHfw.ToBase();
            }
        }

        public Length Height
        {
            get
            {
                return AnnotationLayer.TotalVfw.ToBase();
            }
        }

        public Position Origin
        {
            get
            {
                return AnnotationLayer.StagePosition.ToBase();
            }
            // The plugin position is converted to the SAL position type before being stored on the
            // layer.
            set
            {
                AnnotationLayer.StagePosition = value.ToSalPosition();
            }
        }

        /// <summary>
        /// Rotation maps to the layer's Rotation, while StageRotation below maps to its Angle
        /// property; the two are kept separate.
        /// </summary>
        public Angle Rotation
        {
            get
            {
                return AnnotationLayer.Rotation.ToBase();
            }
            set
            {
                AnnotationLayer.Rotation = value.ToRendarioType();
            }
        }

        public Angle StageRotation
        {
            get
            {
                return AnnotationLayer.Angle.ToBase();
            }
            set
            {
                AnnotationLayer.Angle = value.ToRendarioType();
            }
        }

        public double FillOpacity
        {
            get
            {
                return AnnotationLayer.FillOpacity;
            }
            set
            {
                AnnotationLayer.FillOpacity = value;
            }
        }

        public string MetaDataLocation 
        { 
            get
            {
                return AnnotationLayer.MetaDataLocation;
            }
        }

        /// <summary>
        /// Recomputed on each read from the layer's TransformHistory. Matrix is a value type, so
        /// changing the returned value does not change the layer.
        /// </summary>
        public System.Windows.Media.Matrix Transform
        {
            get
            {
                return AnnotationLayer.TransformHistory.Aggregate();
            }
        }

        /// <summary>
        /// Invoked with this adapter as sender whenever the annotation layer is dragged.
        /// </summary>
        public EventHandler<LayerDraggedEventArgs> Dragged { get; set; }
    }
}
