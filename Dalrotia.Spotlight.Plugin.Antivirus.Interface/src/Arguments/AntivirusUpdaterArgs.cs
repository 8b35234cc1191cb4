/*
 * Serializable argument types for the antivirus updater: one carries the ForceUpdate request flag,
 * the other carries an AntivirusUpdateStatus in notifications.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments
{
    [Serializable]
    public class AntivirusUpdaterArgs : DefaultArgs
    {
        public bool ForceUpdate { get; set; }
    }

    [Serializable]
    public class AntivirusUpdaterStatusNotificationArgs : DefaultArgs
    {
        public AntivirusUpdateStatus Status { get; set; }
    }
}
