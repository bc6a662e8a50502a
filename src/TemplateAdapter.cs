/*
 * Wraps a project tile-set template behind the plugin ITileSetTemplate interface while holding the
 * template only through a weak reference. Property reads and writes pass straight through to the
 * template, and the adapter re-raises the template's PropertyChanged notifications. A
 * TemplateDestroyed call from outside marks the adapter destroyed and raises Destroyed. Two
 * adapters count as equal when they wrap the same template object, and the hash code comes from
 * that template, so adapters can serve as dictionary keys for it.
 */
using System;
using System.ComponentModel;
using Rendario.Applications.Perseus.Plugin.Interfaces;
using RendarioProject = Rendario.Applications.Perseus.Project;

namespace Rendario.Applications.Perseus.Plugin.Services
{
    public class TemplateAdapter : ITileSetTemplate
    {
        /// <summary>
        /// Set only by TemplateDestroyed and never cleared, so IsDestroyed stays true once the
        /// template is gone.
        /// </summary>
        private bool templateDestroyed;
        private readonly WeakReference templateRef;
        public TemplateAdapter(RendarioProject.TileSetTemplate template)
        {
            templateDestroyed = false;
            // The weak reference alone does not keep the template alive; the subscription below
            // gives the template a reference to this adapter, not the other way round.
            templateRef = new WeakReference(template);
            template.PropertyChanged += Template_PropertyChanged;
        }

        void Template_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                // This adapter is the sender, so handlers never see the project object.
                handler(this, e);
            }
        }

        public void TemplateDestroyed()
        {
            templateDestroyed = true;
            OnDestroyed();
        }

        protected virtual void OnDestroyed()
        {
            EventHandler handler = Destroyed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns null once the template has been collected; every forwarding member below reads
        /// through this property and so needs the template to still be alive.
        /// </summary>
        public RendarioProject.TileSetTemplate Template { get { return templateRef.Target as RendarioProject.TileSetTemplate; } }
        public Guid Guid { get { return Template.Guid; } }
        public string DisplayName { get { return Template.DisplayName; } set { Template.DisplayName = value; } }
        /// <summary>
        /// The layer adapter comes from Adapters.CreateAdapter on every read rather than being
        /// stored in this adapter.
        /// </summary>
        public ITileLayer TileLayer {get { return Adapters.CreateAdapter(Template.TileLayer); }}
        public string SerializedPluginParameters { get { return Template.SerializedPluginParameters; } set { Template.SerializedPluginParameters = value; } }
        public object PluginParametersObject {get { return Template.PluginParametersObject; } set { Template.PluginParametersObject = value; }}
        public bool IsDestroyed { get { return templateDestroyed; } }
        public event EventHandler Destroyed;
        public event PropertyChangedEventHandler PropertyChanged;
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
            TemplateAdapter objAsTemplateAdapter = obj as TemplateAdapter;
            if (objAsTemplateAdapter == null)
            {
                return false;
            }
            return ReferenceEquals(objAsTemplateAdapter.Template, Template);

        }

        /// <summary>
        /// Only another TemplateAdapter can be equal; any other ITileSetTemplate implementation
        /// yields false even if it describes the same template.
        /// </summary>
        public bool Equals(ITileSetTemplate other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            TemplateAdapter otherAsTemplateAdapter = other as TemplateAdapter;
            if (otherAsTemplateAdapter == null)
            {
                return false;
            }
            return ReferenceEquals(otherAsTemplateAdapter.Template, Template);
        }

        public bool Equals(RendarioProject.TileSetTemplate other)
        {
            if (other == null)
            {
                return false;
            }
            return ReferenceEquals(Template, other);
        }

        public override int GetHashCode()
        {
            return Template.GetHashCode();
        }

        /// <summary>
        /// Reference identity is checked first so that two nulls compare equal; a null left side
        /// with a non-null right side is unequal, and otherwise Equals(ITileSetTemplate) decides.
        /// </summary>
        public static bool operator ==(TemplateAdapter x, ITileSetTemplate y)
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

        public static bool operator !=(TemplateAdapter x, ITileSetTemplate y)
        {
            return !(x == y);
        }
    }
}
