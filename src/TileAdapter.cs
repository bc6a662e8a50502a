/*
 * Wraps a project tile behind the plugin ITile interface through a weak reference, forwarding its
 * grid position and its acquisition flags (in progress, queued, acquired) to the project object.
 * The owning layer's Guid is copied at construction, and a TileDestroyed call marks the adapter
 * and raises Destroyed. Equality and hashing follow the wrapped tile object, so two adapters for
 * the same tile compare equal.
 */
using System;
using RendarioProject = Rendario.Applications.Perseus.Project;
using Rendario.Applications.Perseus.Plugin.Interfaces;

namespace Rendario.Applications.Perseus.Plugin.Services
{
    public class TileAdapter: ITile
    {
        private readonly WeakReference tileRef;
        private bool tileDestroyed;

        public TileAdapter(RendarioProject.TileData tile)
        {
            tileRef = new WeakReference(tile);
            // Copied now rather than read through the weak reference, so the layer Guid stays
            // available after the tile itself has been collected.
            TileLayerGuid = tile.TileLayer.Guid;
        }

        /// <summary>
        /// Once called, the flag stays set; nothing in this class resets it.
        /// </summary>
        public void TileDestroyed()
        {
            tileDestroyed = true;
            OnDestroyed();
        }

        public bool IsDestroyed { get { return tileDestroyed; } }

        private void OnDestroyed()
        {
            EventHandler handler = Destroyed;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public event EventHandler Destroyed;

        public RendarioProject.TileData TileData
        {
            // Null once the tile has been collected; Column, Row and the flag properties all read
            // through it.
            get { return tileRef.Target as RendarioProject.TileData; }
        }

        public Guid TileLayerGuid
        {
            get; private set;
        }

        public int Column
        {
            get
            {
                return TileData.Column;
            }
        }

        public int Row
        {
            get
            {
                return TileData.Row;
            }
        }

        public bool InProgress
        {
            get { return TileData.InProgress; }
            set { TileData.InProgress = value; }
        }

        public bool Queued
        {
            get { return TileData.Queued; }
            set { TileData.Queued = value; }
        }

        public bool Acquired
        {
            get { return TileData.Acquired; }
            set { TileData.Acquired = value; }
        }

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
            TileAdapter objAsTileAdapter = obj as TileAdapter;
            if (objAsTileAdapter == null)
            {
                return false;
            }
            // An adapter whose tile has been collected is unequal to every other adapter; only the
            // reference check above can still make it equal, and only to itself.
            if (objAsTileAdapter.TileData == null)
            {
                return false;
            }
            return ReferenceEquals(TileData, objAsTileAdapter.TileData);
        }

        public bool Equals(ITile other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            TileAdapter otherAsTileAdapter = other as TileAdapter;
            if (otherAsTileAdapter == null)
            {
                return false;
            }
            if (otherAsTileAdapter.TileData == null)
            {
                return false;
            }
            return ReferenceEquals(TileData, otherAsTileAdapter.TileData);
        }

        /// <summary>
        /// Compares against a raw project tile, letting callers test an adapter against the object
        /// it wraps without building another adapter.
        /// </summary>
        public bool Equals(RendarioProject.TileData other)
        {
            if (other == null)
            {
                return false;
            }
            return ReferenceEquals(TileData, other);
        }

        /// <summary>
        /// Hashes the wrapped tile so that adapters which are equal under Equals produce the same
        /// hash.
        /// </summary>
        public override int GetHashCode()
        {
            return TileData.GetHashCode();
        }

        /// <summary>
        /// Both null gives true, a null left side with a non-null right side gives false, and
        /// otherwise Equals(ITile) decides, so an ITile that is not a TileAdapter is never equal.
        /// </summary>
        public static bool operator ==(TileAdapter x, ITile y)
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

        public static bool operator !=(TileAdapter x, ITile y)
        {
            return !(x == y);
        }
    }
}
