using System.ComponentModel.Design;

namespace Rendario.Applications.Perseus.Interfaces
{
    /// <summary>
    /// What the application gives the plugin services.
    /// </summary>
    public interface IPerseusApplication
    {
        /// <summary>
        /// The application's services; the container is also an <see cref="IServiceFactory"/>.
        /// </summary>
        IServiceContainer ServiceContainer { get; }
        IProjectWatcher ProjectWatcher { get; }
        IProjectManager ProjectManager { get; }
        ITileLayerManager TileLayerManager { get; }
    }

    /// <summary>
    /// Hands out a service by its type.
    /// </summary>
    public interface IServiceFactory
    {
        T GetService<T>();
    }

    public interface IProjectManager
    {
        Project.PerseusProject CurrentProject { get; }
    }
}
