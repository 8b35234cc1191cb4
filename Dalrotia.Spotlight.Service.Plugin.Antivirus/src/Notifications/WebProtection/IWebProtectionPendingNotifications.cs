/*
 * Tracks pending web protection notification triggers.
 */
using Dalrotia.Spotlight.Common.Interface.Notifications;
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Notifications.WebProtection
{
    internal interface IWebProtectionPendingNotifications
    {
        /// <summary>
        /// Returns false when a trigger is not added. Discarded reports triggers that were dropped,
        /// so a caller can tell a dropped trigger from one that was removed.
        /// </summary>
        bool TryAdd(Trigger trigger);

        void Remove(Trigger trigger);

        event Action<Trigger> Discarded;
    }
}
