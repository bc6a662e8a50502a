/*
 * Presents a project tile layer to plugins as an indexable, enumerable tile collection, passing
 * each stored tile through Adapters.CreateAdapter whenever it is indexed or enumerated.
 */
using System.Collections.Generic;
using Rendario.Applications.Perseus.Plugin.Interfaces;
using Rendario.Applications.Perseus.Project;

namespace Rendario.Applications.Perseus.Plugin.Services
{
    internal class Tiles : ITiles
    {
        private TileLayer TileLayer { get; set; }

        public Tiles(TileLayer tileLayer)
        {
            this.TileLayer = tileLayer;
        }

        /// <summary>
        /// Drops the layer reference, so later indexing or enumeration has no layer to read from.
        /// </summary>
        public void LayerDestroyed()
        {
            this.TileLayer = null;
        }

        #region ITiles

        public ITile this[int column, int row]
        {
            get
            {
                return Adapters.CreateAdapter(this.TileLayer.Tiles[column, row]);
            }
        }

        #endregion

        #region IEnumerable<ITile>

        public IEnumerator<ITile> GetEnumerator()
        {
            foreach (TileData tile in this.TileLayer.Tiles)
                yield return Adapters.CreateAdapter(tile);
        }

        #endregion

        #region IEnumerable Interface

        /// <summary>
        /// Non-generic enumeration walks the layer's tiles exactly like the generic enumerator, so
        /// both yield tiles in the same order.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            foreach (TileData tile in this.TileLayer.Tiles)
                yield return Adapters.CreateAdapter(tile);
        }

        #endregion
    }
}
