/*
 * Decides whether to send the user-activity product event for one activity snapshot, and reports
 * how often snapshots should be taken. The event is sent only when every injected
 * IUserActivityCondition is met. Exported conditions include UserIsActive, UserIsUsingBrowser,
 * NoIpmsShownRecently and UserActivityNotificationShownRecently. GetConfiguration returns an
 * update interval only while the feature is enabled.
 */
using System;
using System.Linq;
using DryIocAttributes;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Services.Systray;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Ncp.EventBasedMessaging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Core.Services.Systray;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.Notifications.UserActivity
{
    [ExportEx(typeof(IUserActivityModel))]
    internal sealed class UserActivityModel : IUserActivityModel
    {
        private const ulong DefaultUpdateSeconds = 3600;
        private readonly ILogger _logger = LoggerFactory.GetLogger<UserActivityModel>();
        private readonly IUserActivityProductEventSender _sender;
        private readonly IUserActivityProductEventFeature _feature;
        private readonly IGlobalSettings _settings;
        private readonly IUserActivityCondition[] _conditions;

        public UserActivityModel(
            IUserActivityCondition[] conditions,
            IUserActivityProductEventSender sender,
            IUserActivityProductEventFeature feature,
            IGlobalSettings settings)
        {
            _sender = sender;
            _feature = feature;
            _settings = settings;
            _conditions = conditions;
        }

        public void Update(UserActivityInfo info)
        {
            // A failure in any condition or in the sender is logged and swallowed, so the caller's
            // update loop continues.
            try
            {
                // All stops at the first unmet condition. An empty condition array makes All true,
                // so the event would be sent on every update.
                if (_conditions.All(x => x.IsMet(info)))
                {
                    _sender.Send();
                    return;
                }

                _logger.Debug(
                    "Not sending {ProductEvent} as conditions are not met. User activity info {@Info}",
                    _feature.EventName,
                    info);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Failed to update user activity info");
            }
        }

        public Maybe<UserActivityConfiguration> GetConfiguration()
        {
            // A disabled feature yields None, so no update interval is offered.
            if (!_feature.IsEnabled())
            {
                return Maybe<UserActivityConfiguration>.None;
            }

            // Defaults to 3600 seconds, which gives an update interval of one hour.
            ulong seconds = _settings.Read(SettingsSections.Advanced, "UserActivityUpdateSeconds", DefaultUpdateSeconds);
            return new UserActivityConfiguration
            {
                UpdateInterval = TimeSpan.FromSeconds(seconds)
            };
        }
    }
}
