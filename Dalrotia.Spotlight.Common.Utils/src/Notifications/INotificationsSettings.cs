using System;

namespace Dalrotia.Spotlight.Common.Utils.Notifications
{
    public interface INotificationsSettings
    {
        bool AllowCommandLineTriggers { get; }

        TimeSpan RtpBehaviorDetectionActionTimeout { get; }

        NotificationLevel NotificationLevel { get; }
    }
}
