/*
 * Holds the timestamps of a system start, the first and last logon and the last logon from
 * hibernation, plus a duration for that last one.
 */
using System;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.CollectionItems
{
    public class BootEvents
    {
        public DateTime SystemStarted { get; set; }

        public DateTime FirstLogon { get; set; }

        public DateTime LastLogon { get; set; }

        public DateTime LastHiberLogon { get; set; }

        public uint LastHiberLogonDuration { get; set; }
    }
}
