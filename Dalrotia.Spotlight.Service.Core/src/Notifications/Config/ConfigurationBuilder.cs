/*
 * A fluent builder that collects schedule, criteria, campaign and content source, then produces a
 * Configuration. Campaign and schedule setters ignore null, so later calls only ever override,
 * never clear. The order of calls decides which schedule wins. Explicit criteria always take
 * precedence; without them, the builder falls back to a fixed always-enabled or always-disabled
 * criteria.
 */
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.Service.Core.Notifications.Config
{
    internal sealed class ConfigurationBuilder : IConfigurationBuilder
    {
        private ICampaign _campaign;
        private ScheduleType _schedule;
        private bool _isEnabled;
        private IEnableCriteria _enableCriteria;
        private ContentSource _contentSource;

        public IConfigurationBuilder Enable()
        {
            _isEnabled = true;
            return this;
        }

        public IConfigurationBuilder WithCriteria(IEnableCriteria criteria)
        {
            _enableCriteria = criteria;
            return this;
        }

        public IConfigurationBuilder WithCampaign(ICampaign campaign)
        {
            // Passing null keeps any earlier campaign. The line below then re-applies that
            // campaign's schedule, which overwrites a WithSchedule made in between.
            _campaign = campaign ?? _campaign;
            _schedule = _campaign?.ScheduleType ?? _schedule;

            return this;
        }

        public IConfigurationBuilder WithSchedule(ScheduleType? schedule)
        {
            // For example, a builder holding Repeating that receives a campaign with
            // OncePerCampaign and then WithSchedule(null) keeps OncePerCampaign.
            _schedule = schedule ?? _schedule;
            return this;
        }

        public IConfigurationBuilder WithContentSource(ContentSource templateSource)
        {
            _contentSource = templateSource;
            return this;
        }

        public Configuration Build()
        {
            // A campaign turns the static fallback to always-enabled. It has no effect when
            // WithCriteria supplied criteria, because those are used instead.
            if (_campaign != null)
            {
                Enable();
            }

            // A null campaign yields null CampaignInfo. The content source defaults to the enum's
            // zero value if it was never set.
            return new Configuration(_schedule, _enableCriteria ?? GetStaticCriteria(), _campaign?.Info, _contentSource);
        }

        private IEnableCriteria GetStaticCriteria()
        {
            return _isEnabled ? EnableCriteria.AlwaysEnabled : EnableCriteria.AlwaysDisabled;
        }
    }
}
