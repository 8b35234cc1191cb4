/*
 * An immutable record of one raised trigger. It holds the UTC time it was stored, the trigger
 * itself and the license it was raised for, all set only through the constructor.
 */
using System;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Trial
{
    public class TriggerStorageEntry
    {
        public DateTime TimeStampUtc { get; }

        public Trigger Trigger { get; }

        public LicenseInformation License { get; }

        public TriggerStorageEntry(DateTime timeStampUtc, Trigger trigger, LicenseInformation license)
        {
            TimeStampUtc = timeStampUtc;
            Trigger = trigger;
            License = license;
        }
    }
}
