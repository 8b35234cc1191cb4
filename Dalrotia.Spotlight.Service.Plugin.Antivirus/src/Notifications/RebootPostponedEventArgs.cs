using System;
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Notifications
{
    /// <summary>
    /// The restart notification the user postponed, and after how long it is to be shown again.
    /// </summary>
    internal sealed class RebootPostponedEventArgs : EventArgs
    {
        public Trigger Trigger { get; set; }

        public TimeSpan Interval { get; set; }
    }
}
