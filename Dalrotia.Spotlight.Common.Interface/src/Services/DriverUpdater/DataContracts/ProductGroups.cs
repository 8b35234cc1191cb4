using System;

namespace Dalrotia.Spotlight.Common.Interface.Services.DriverUpdater.DataContracts
{
    /// <summary>
    /// Values are bits 1, 8 and 16, so Installed | Outdated is 17; the driver groups Audio and General take bits 2 and 4.
    /// </summary>
    [Flags]
    public enum ProductGroups
    {
        None = 0,
        Installed = 1,
        Uptodate = Installed << 3,
        Outdated = Installed << 4,
        Audio = Installed << 1,
        General = Installed << 2,
    }
}
