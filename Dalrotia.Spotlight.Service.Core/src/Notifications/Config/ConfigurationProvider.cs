/*
 * Produces the final notification configuration for a trigger. It starts from the factory's
 * builder defaults, then applies the trigger's active campaign, then an optional schedule override
 * from the Notifications settings, and builds the result. The last non-null schedule wins. For
 * example, a default of Repeating becomes the campaign's schedule when a campaign exists, and
 * becomes the override value when the setting holds one.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Notifications.Config
{
    [ExportEx(typeof(IConfigurationProvider))]
    public class ConfigurationProvider : IConfigurationProvider
    {
        private readonly ICampaignProvider _campaignProvider;
        private readonly IGlobalSettings _settings;
        private readonly IConfigurationBuilderFactory _configurationBuilderFactory;

        public ConfigurationProvider(
            ICampaignProvider campaignProvider,
            IGlobalSettings settings,
            IConfigurationBuilderFactory configurationBuilderFactory)
        {
            _campaignProvider = campaignProvider;
            _settings = settings;
            _configurationBuilderFactory = configurationBuilderFactory;
        }

        public Configuration GetConfiguration(Trigger trigger)
        {
            // When no campaign is active this is null, which WithCampaign ignores, so the
            // builder's own schedule and enablement remain.
            var campaign = _campaignProvider.GetActiveCampaign(trigger).ValueOrDefault();
            // The setting is read as a nullable int and cast to the enum. Null means no override,
            // and WithSchedule then keeps the current schedule.
            var schedule = (ScheduleType?)_settings.Read<int?>(SettingsSections.Notifications, "IpmScheduleTypeOverride", null);

            return _configurationBuilderFactory.Create(trigger)
                .WithCampaign(campaign)
                .WithSchedule(schedule)
                .Build();
        }
    }
}
