namespace Rendario.Applications.Perseus.Plugin.Interfaces
{
    /// <summary>
    /// A sample holder, handed to plugins as it is.
    /// </summary>
    public interface IHolderInfo
    {
    }

    /// <summary>
    /// A fiducial, handed to plugins as it is.
    /// </summary>
    public interface IFiducialInfo
    {
    }
}
