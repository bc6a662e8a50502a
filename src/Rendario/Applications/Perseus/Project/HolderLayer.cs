namespace Rendario.Applications.Perseus.Project
{
    /// <summary>
    /// The layer of a sample holder; plugins get it as it is.
    /// </summary>
    public class HolderLayer : Layer, Plugin.Interfaces.IHolderInfo
    {
    }

    public class FiducialInfo : Plugin.Interfaces.IFiducialInfo
    {
    }
}
