namespace Rendario.Applications.Perseus.Plugin.Interfaces.Services
{
    /// <summary>
    /// The application's keeper of layer names.
    /// </summary>
    public interface ILayersManagerService
    {
        /// <summary>
        /// Returns the name that the layer is to get when <paramref name="displayName"/> is asked for.
        /// </summary>
        string VerifyLayerDisplayName(ILayer layer, string displayName);
    }
}
