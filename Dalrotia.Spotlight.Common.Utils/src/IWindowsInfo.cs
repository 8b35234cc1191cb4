using System;

namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// Facts about the running Windows.
    /// </summary>
    public interface IWindowsInfo
    {
        /// <summary>
        /// Time since Windows started.
        /// </summary>
        TimeSpan Uptime { get; }

        WindowsOsType OsType { get; }
    }

    /// <summary>
    /// The product type of the Windows installation.
    /// </summary>
    public enum WindowsOsType
    {
        Unknown,
        Workstation,
        DomainController,
        Server
    }
}
