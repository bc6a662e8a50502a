using Rendario.Applications.Perseus.Base.Types;

namespace Rendario.Applications.Perseus.Plugin.Interfaces
{
    /// <summary>
    /// The label and depth of one plane of a tile layer.
    /// </summary>
    public interface IPlaneInfo
    {
        string Label { get; }
        Length? Depth { get; }
    }
}
