namespace Rendario.Applications.Perseus.Project
{
    /// <summary>
    /// The label and depth of one plane of a tile layer.
    /// </summary>
    public class PlaneInfo : Plugin.Interfaces.IPlaneInfo
    {
        public PlaneInfo(string label, Base.Types.Length? depth)
        {
            Label = label;
            Depth = depth;
        }

        public string Label { get; private set; }
        public Base.Types.Length? Depth { get; private set; }
    }
}
