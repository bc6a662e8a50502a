using System;

namespace Rendario.Applications.Perseus.Base.Interfaces
{
    /// <summary>
    /// What may be done to a layer; read and written as a whole.
    /// </summary>
    [Flags]
    public enum LayerPermission
    {
        None = 0,
        Read = 1,
        Write = 2,
        Delete = 4
    }
}
