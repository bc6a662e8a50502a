namespace Rendario.Applications.Perseus.Base.Types
{
    public class EventArgs : System.EventArgs
    {
    }

    /// <summary>
    /// Event data carrying one value.
    /// </summary>
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T data)
        {
            Data = data;
        }

        public T Data { get; private set; }
    }

    /// <summary>
    /// Where a layer was dragged to.
    /// </summary>
    public class LayerDraggedEventArgs : System.EventArgs
    {
        public LayerDraggedEventArgs(Position position)
        {
            Position = position;
        }

        public Position Position { get; private set; }
    }

    /// <summary>
    /// The new angle after a rotation.
    /// </summary>
    public class RotatedEventArgs : System.EventArgs
    {
        public RotatedEventArgs(Angle angle)
        {
            Angle = angle;
        }

        public Angle Angle { get; private set; }
    }
}
