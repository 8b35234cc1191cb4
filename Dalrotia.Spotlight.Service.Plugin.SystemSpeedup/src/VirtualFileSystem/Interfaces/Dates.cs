/*
 * Carries one entry's last-access, last-write and creation times.
 */
using System;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.Interfaces
{
    public struct Dates
    {
        public DateTime Accessed { get; set; }
        public DateTime Modified { get; set; }
        public DateTime Created { get; set; }
    }
}
