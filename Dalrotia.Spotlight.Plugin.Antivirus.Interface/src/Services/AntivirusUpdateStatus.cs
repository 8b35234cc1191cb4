/*
 * Antivirus update state: optional last update time and percentage as Maybe values, a flag for an
 * update in progress, and the last result.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Updater;
using System;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services
{
    public class AntivirusUpdateStatus
    {
        public Maybe<DateTime> LastUpdate { get; set; }

        public bool IsUpdating { get; set; }

        public Maybe<int> Percentage { get; set; }

        public UpdateResult LastUpdateResult { get; set; }
    }
}
