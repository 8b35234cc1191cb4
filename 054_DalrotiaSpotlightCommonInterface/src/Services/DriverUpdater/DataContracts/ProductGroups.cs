using System;

namespace Dalrotia.Spotlight.Common.Interface.Services.DriverUpdater.DataContracts
{
    /// <summary>
    /// Values are bits 1, 8 and 16, so Installed | Outdated is 17; bits 2 and 4 are unused.
    /// </summary>
    [Flags]
    public enum ProductGroups
    {
        None = 0,
        Installed = 1,
        Uptodate = Installed << 3,
        Outdated = Installed << 4,
    }
}
