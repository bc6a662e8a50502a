/*
 * Maps project tile set templates to plugin-facing ITileSetTemplate adapters and back. Each
 * template gets one TemplateRecord, created on its first GetAdapter call. The record holds its
 * adapter only weakly and builds a new one if the old one has been collected. Initialize must be
 * called for removals to be noticed: the handler then drops the record and tells its live adapter,
 * if any, that the template was destroyed. Dictionary access happens under a lock on the
 * dictionary, and each record has its own lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendario.Applications.Perseus.Base;
using Rendario.Applications.Perseus.Plugin.Interfaces.Services;
using Rendario.Applications.Perseus.Plugin.Services;
using Rendario.Applications.SAL.SharedDataTypes;
using Rendario.Applications.Perseus.Project;
using Rendario.Applications.Perseus.Plugin.Adapters;
using perseusInterface=Rendario.Applications.Perseus.Plugin.Interfaces;
using Rendario.Applications.Perseus.Base.Types;
using Rendario.Applications.Perseus.Base.Interfaces;
using Rendario.Applications.Perseus.Plugin.Interfaces;
using Rendario.Applications.Perseus.Interfaces;



namespace Rendario.Applications.Perseus.Plugin.Services
{
    internal class TemplatesDirectory
    {
        private IPerseusApplication application;
        /// <summary>
        /// Keyed by the template object itself, so lookups rely on TileSetTemplate's own Equals and
        /// GetHashCode.
        /// </summary>
        private Dictionary<TileSetTemplate, TemplateRecord> registeredTemplates = new Dictionary<TileSetTemplate, TemplateRecord>();
        public TemplatesDirectory(IPerseusApplication application)
        {
            this.application = application;

        }
        /// <summary>
        /// Attaches the handlers with no detach. Calling it twice attaches each handler twice.
        /// </summary>
        public void Initialize()
        {
            application.TileLayerManager.TemplateAdded += new EventHandler<EventArgs<TileSetTemplate>>( TileLayerManager_TemplateAdded );
            application.TileLayerManager.TemplateRemoved += new EventHandler<EventArgs<TileSetTemplate>>( TileLayerManager_TemplateRemoved );
        }

        private void TileLayerManager_TemplateAdded( object sender, EventArgs<Rendario.Applications.Perseus.Project.TileSetTemplate> e )
        {
            // nothing to do, we keep these around just incase they get disabled.
            // there is no reason to recreate them now.
        }

        /// <summary>
        /// Templates never passed to GetAdapter have no record and are ignored. The record is
        /// removed before Disable runs, both under the dictionary lock, so a later GetAdapter for
        /// the same template builds a new record and a new adapter.
        /// </summary>
        private void TileLayerManager_TemplateRemoved( object sender, EventArgs<Rendario.Applications.Perseus.Project.TileSetTemplate> e )
        {
            lock( registeredTemplates )
            {
                if ( registeredTemplates.ContainsKey( e.Data ) )
                {
                    var rec = registeredTemplates[ e.Data ];
                    registeredTemplates.Remove( e.Data );

                    rec.Disable();
                }
            }
        }

        /// <summary>
        /// A null template makes ContainsKey throw ArgumentNullException. For a new record, setting
        /// Template builds the adapter, and the TemplateAdapter getter returns it or rebuilds it if
        /// it was collected before that read.
        /// </summary>
        public Rendario.Applications.Perseus.Plugin.Interfaces.ITileSetTemplate GetAdapter( TileSetTemplate template )
        {
            lock( registeredTemplates )
            {
                TemplateRecord rec;
                if ( !registeredTemplates.ContainsKey( template ) )
                {
                    rec = new TemplateRecord();
                    rec.Template = template;
                    registeredTemplates.Add( template, rec );
                }
                else
                {
                    rec = registeredTemplates[ template ];
                }
                return rec.TemplateAdapter;
            }
        }


        /// <summary>
        /// Linear scan over all records. With ITileSetTemplate as the static type, == compares
        /// references, so only the exact adapter instance held by a record matches. An adapter
        /// whose record was removed yields null.
        /// </summary>
        public TileSetTemplate GetTemplateForAdapter( ITileSetTemplate adapter )
        {
            lock( registeredTemplates )
            {
                var rec = registeredTemplates.Values
                    .FirstOrDefault( ( rec1 ) => rec1.TemplateAdapter == adapter );

                if ( rec != null )
                {
                    return rec.Template;
                }
                else
                {
                    return null;
                }
            }
        }


        private class TemplateRecord
        {
            protected object syncObject = new object();
            /// <summary>
            /// Starts with no target; the record never keeps the adapter alive, and only callers
            /// holding it do.
            /// </summary>
            private WeakReference templateAdapterRef = new WeakReference( null );

            private TileSetTemplate template;
            public TemplateRecord()
            {

            }

            public TileSetTemplate Template
            {
                get
                {
                    return template;
                }
                set
                {
                    lock( syncObject )
                    {
                        // Assigning the same template does nothing; a different one replaces the
                        // adapter at once.
                        if ( template != value )
                        {
                            template = value;
                            templateAdapterRef.Target = CreateAdapter( template );
                        }
                    }
                }
            }

            public ITileSetTemplate TemplateAdapter
            {
                get
                {
                    lock( syncObject )
                    {
                        // A record with no template yields no adapter rather than building one.
                        if ( template == null )
                        {
                            return null;
                        }
                        var templateAdapter = templateAdapterRef.Target as ITileSetTemplate;
                        if ( templateAdapter == null )
                        {
                            templateAdapter = CreateAdapter( template );
                            templateAdapterRef.Target = templateAdapter;
                        }
                        return templateAdapter;
                    }
                }
            }

            /// <summary>
            /// Only an adapter that is still alive is told the template was destroyed; if it was
            /// collected, nothing is notified. The template itself is not cleared.
            /// </summary>
            public virtual void Disable()
            {
                lock( syncObject )
                {
                    var templateAdapter = templateAdapterRef.Target as ITileSetTemplate;
                    if ( templateAdapter != null )
                    {
                        ( templateAdapter as TemplateAdapter ).TemplateDestroyed();
                    }
                }
            }

            /// <summary>
            /// Virtual factory used both when a template is assigned and when a collected adapter
            /// is rebuilt.
            /// </summary>
            protected virtual ITileSetTemplate CreateAdapter( TileSetTemplate template )
            {
                return new TemplateAdapter( template );
            }
        }
    }
}
