/*
 * Records that a message was shown. It counts a campaign impression when the message carries
 * campaign info, stores the current local time as the last shown time, and sends shown telemetry
 * unless suppressTelemetry is set.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Core.Telemetry;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Notifications
{
    [ExportEx(typeof(INotificationShownHandler))]
    internal sealed class RegularNotificationShownHandler : INotificationShownHandler
    {
        private readonly IEventTracker _eventTracker;
        private readonly ICampaignHistory _campaignHistory;
        private readonly IGlobalSettings _settings;

        public RegularNotificationShownHandler(IEventTracker eventTracker, ICampaignHistory campaignHistory,
            IGlobalSettings settings)
        {
            _eventTracker = eventTracker;
            _campaignHistory = campaignHistory;
            _settings = settings;
        }

        public void Handle(InProductMessage message, bool suppressTelemetry)
        {
            var campaignInfo = message.CampaignInfo;
            if (campaignInfo != null)
            {
                _campaignHistory.IncrementImpressions(campaignInfo);
            }

            // Written on every call, including when telemetry is suppressed.
            _settings.Write(SettingsSections.Notifications, "LastNotificationShownTime", DateTime.Now);

            if (!suppressTelemetry)
            {
                _eventTracker.InProductMessageShown(message);
            }
        }
    }
}
