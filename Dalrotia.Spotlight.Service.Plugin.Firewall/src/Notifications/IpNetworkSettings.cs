/*
 * Holds per-network intruder alert state: when the last attack was seen and until when alerts stay
 * hidden, each as a Maybe so either can be absent.
 */
using System;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall.Notifications
{
    internal class IpNetworkSettings
    {
        /// <summary>
        /// A new network starts with no recorded attack and no hide period.
        /// </summary>
        public IpNetworkSettings(Guid networkId)
            : this(networkId, Maybe.None, Maybe.None)
        {
        }

        public IpNetworkSettings(Guid networkId, Maybe<DateTime> lastAttackDate, Maybe<DateTime> hideNotificationUntil)
        {
            NetworkId = networkId;
            LastAttackDate = lastAttackDate;
            HideNotificationUntil = hideNotificationUntil;
        }

        public Guid NetworkId { get; private set; }

        public Maybe<DateTime> LastAttackDate { get; set; }

        public Maybe<DateTime> HideNotificationUntil { get; set; }
    }
}
