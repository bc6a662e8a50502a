namespace Rendario.Applications.Perseus.Project
{
    /// <summary>
    /// One tile of a tile layer, at its column and row, with its acquisition state.
    /// </summary>
    public class TileData
    {
        public TileData(TileLayer tileLayer, int column, int row)
        {
            TileLayer = tileLayer;
            Column = column;
            Row = row;
        }

        public TileLayer TileLayer { get; private set; }
        public int Column { get; private set; }
        public int Row { get; private set; }
        public bool InProgress { get; set; }
        public bool Queued { get; set; }
        public bool Acquired { get; set; }
    }
}
