/*
 * Maps a trigger name to a partly configured builder that sets the enablement, default schedule
 * and content source for that kind of notification. Names are matched exactly and case-sensitively
 * in two switch blocks, then by the "license_expiration/" prefix. Anything else falls through to a
 * builder that is immediate, uses campaign content and is not enabled. Each call returns a fresh
 * builder, and callers add the campaign and any schedule override before calling Build.
 */
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Core.Foundation;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Notifications.Config
{
    [ExportEx(typeof(IConfigurationBuilderFactory))]
    internal sealed class ConfigurationBuilderFactory : IConfigurationBuilderFactory
    {
        private readonly IFactory<Trigger, IMarketingTriggerCriteria> _marketingCriteriaFactory;
        private readonly IOnlyTrialLicenseCriteria _onlyTrialLicenseCriteria;

        public ConfigurationBuilderFactory(
            IFactory<Trigger, IMarketingTriggerCriteria> marketingCriteriaFactory,
            IOnlyTrialLicenseCriteria onlyTrialLicenseCriteria)
        {
            _marketingCriteriaFactory = marketingCriteriaFactory;
            _onlyTrialLicenseCriteria = onlyTrialLicenseCriteria;
        }

        public IConfigurationBuilder Create(Trigger trigger)
        {
            switch (trigger.Name)
            {
                // Enablement here is decided by criteria built for this specific trigger. Because
                // explicit criteria win in Build, attaching a campaign does not force it on, and
                // Immediate can still be replaced by the campaign's schedule or the override.
                case "spotlight_weekly_marketing_message":
                    return CreateBuilder()
                        .WithCriteria(_marketingCriteriaFactory.Create(trigger))
                        .WithSchedule(ScheduleType.Immediate)
                        .WithContentSource(ContentSource.CampaignContent);

                // All trial marketing builders share one injected criteria instance, which is
                // enabled only while the main license is a trial.
                case "trial_marketing_message":
                    return CreateBuilder()
                        .WithCriteria(_onlyTrialLicenseCriteria)
                        .WithSchedule(ScheduleType.Immediate)
                        .WithContentSource(ContentSource.CampaignContent);

                // These are always enabled and may show repeatedly, with their text drawn from the
                // campaign content.
                case "restart_required":
                case "vpn_traffic_limit_reached":
                case "vpn_unsafe_wifi_detected":
                case "vpn_killswitch":
                    return CreateBuilder()
                        .Enable()
                        .WithSchedule(ScheduleType.Repeating)
                        .WithContentSource(ContentSource.CampaignContent);

                // This is also repeating and always enabled, but its content comes from the
                // Spotlight app instead of the campaign.
                case "epp_usb_device_attached":
                    return CreateBuilder()
                        .Enable()
                        .WithSchedule(ScheduleType.Repeating)
                        .WithContentSource(ContentSource.SpotlightApp);

                // These always-enabled detections are limited to once per configured period, with
                // app-provided content.
                case "domain_unblocked":
                case "unsafe_connection_blocked":
                case "domain_allowed":
                case "rtp_behavior_detection":
                case "unsafe_website_blocked":
                case "rtp_behavior_detection_allowed":
                case "denied_domain_blocked":
                case "malicious_download_blocked":
                case "malicious_download_allowed":
                    return CreateBuilder()
                        .Enable()
                        .WithSchedule(ScheduleType.OncePerConfiguredPeriod)
                        .WithContentSource(ContentSource.SpotlightApp);

                // These are shown at most once per session.
                case "rtp_rescue_medium_needed":
                case "amsi_detection":
                case "multiple_rtp_issues_detected":
                case "rtp_issues_detected":
                case "rtp_reboot_needed":
                    return CreateBuilder()
                        .Enable()
                        .WithSchedule(ScheduleType.OncePerSession)
                        .WithContentSource(ContentSource.SpotlightApp);

                // These are shown at most once per install, so each repair outcome message appears
                // a single time.
                case "epp_repair_in_progress":
                case "epp_repair_reboot_required":
                case "epp_repair_failed":
                case "embargo_message":
                case "epp_repair_succeeded":
                    return CreateBuilder()
                        .Enable()
                        .WithSchedule(ScheduleType.OncePerInstall)
                        .WithContentSource(ContentSource.SpotlightApp);
            }

            // This second switch is reached only when the first matched no case; a null name
            // matches no case in either switch.
            switch (trigger.Name)
            {
                // This trigger is enabled, limited to once per user, and the only one that draws
                // content from the Ncp source.
                case "ncp":
                    return CreateBuilder()
                        .Enable()
                        .WithSchedule(ScheduleType.OncePerUser)
                        .WithContentSource(ContentSource.Ncp);
                case "firewall_app_temporarily_blocked":
                case "firewall_app_allowed":
                case "firewall_app_blocked":
                case "firewall_intruder_protection_alert":
                case "firewall_intruder_protection_multiple_detection_alert":
                case "firewall_intruder_protection_attacks_blocked":
                    return CreateBuilder()
                        .Enable()
                        .WithSchedule(ScheduleType.OncePerConfiguredPeriod)
                        .WithContentSource(ContentSource.SpotlightApp);
                // The scan-progress message can repeat, unlike the firewall alerts above, which
                // are limited per period.
                case "smartscan_in_progress":
                    return CreateBuilder()
                        .Enable()
                        .WithSchedule(ScheduleType.Repeating)
                        .WithContentSource(ContentSource.SpotlightApp);
            }

            // The null check guards StartsWith. Any name under this prefix, for example
            // "license_expiration/" followed by a suffix, gets an always-enabled once-per-campaign
            // builder.
            if (trigger.Name != null && trigger.Name.StartsWith("license_expiration/"))
                return CreateBuilder()
                    .Enable()
                    .WithSchedule(ScheduleType.OncePerCampaign)
                    .WithContentSource(ContentSource.CampaignContent);

            // Unknown triggers start disabled and become enabled only if Build later receives a
            // campaign.
            return CreateBuilder()
                .WithSchedule(ScheduleType.Immediate)
                .WithContentSource(ContentSource.CampaignContent);
        }

        private static IConfigurationBuilder CreateBuilder()
        {
            return new ConfigurationBuilder();
        }
    }
}
