using System;

namespace Rendario.Applications.Perseus.Plugin.Interfaces.Services
{
    /// <summary>
    /// The application's layer locks, by layer Guid.
    /// </summary>
    public interface ILayerLockService
    {
        ILayerLock this[Guid layerGuid] { get; }
    }

    public interface ILayerLock
    {
        bool IsLocked { get; }
    }
}
