using System;

namespace Rendario.Applications.Perseus.Plugin.Interfaces.Services
{
    /// <summary>
    /// The current project as plugins see it, read only.
    /// </summary>
    public interface IProject
    {
        string DisplayName { get; }
        Guid Guid { get; }
        string Description { get; }
        string FileSystemLocation { get; }
    }
}
