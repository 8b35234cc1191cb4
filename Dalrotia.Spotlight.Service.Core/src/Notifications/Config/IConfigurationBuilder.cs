/*
 * Declares a fluent builder: Enable and each With call return a builder, so calls chain until
 * Build yields a Configuration. WithSchedule accepts null.
 */
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.Service.Core.Notifications.Config
{
    public interface IConfigurationBuilder
    {
        IConfigurationBuilder Enable();

        IConfigurationBuilder WithCriteria(IEnableCriteria criteria);

        IConfigurationBuilder WithCampaign(ICampaign campaign);

        IConfigurationBuilder WithSchedule(ScheduleType? schedule);

        IConfigurationBuilder WithContentSource(ContentSource templateSource);

        Configuration Build();
    }
}
