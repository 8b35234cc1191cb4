/*
 * Names the antivirus scan kinds, numbered implicitly from Undefined at 0 through Rescue at 14.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Services.Antivirus
{
    /// <summary>
    /// Undefined is the default (0) value.
    /// </summary>
    [Serializable]
    public enum AvScanProfile
    {
        Undefined,
        /// <summary>
        /// Inserting a member here renumbers every one after it.
        /// </summary>
        Full,
        Quick,
        Rootkit,
        Custom,
        LocalHardDrives,
        RemovableDrives,
        LocalDrives,
        MyDocuments,
        Processes,
        SystemDir,
        FolderScan,
        Smart,
        BackGuard,
        Rescue
    }
}
