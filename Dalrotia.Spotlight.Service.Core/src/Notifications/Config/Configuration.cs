/*
 * Describes how a notification is scheduled, whether it is enabled, which campaign it belongs to
 * and where its content comes from. Enabled is not stored: it asks the criteria object every time
 * it is read, so the answer can change over the object's lifetime. Two configurations are equal
 * when their schedule, content source and campaign info match and they share the same criteria
 * instance.
 */
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.Service.Core.Notifications.Config
{
    public class Configuration
    {
        private readonly IEnableCriteria _enableCriteria;

        /// <summary>
        /// This shorter overload leaves CampaignInfo null and defaults the content source to
        /// campaign content.
        /// </summary>
        public Configuration(
            ScheduleType scheduleType,
            IEnableCriteria enableCriteria,
            ContentSource templateSource = ContentSource.CampaignContent)
            : this(scheduleType, enableCriteria, null, templateSource)
        {
        }

        public Configuration(
            ScheduleType scheduleType,
            IEnableCriteria enableCriteria,
            CampaignInfo campaignInfo,
            ContentSource templateSource)
        {
            // Enabled calls into the criteria, so a null criteria is refused at construction
            // rather than failing on first read.
            Guard.NotNull(enableCriteria, nameof(enableCriteria));

            ScheduleType = scheduleType;
            _enableCriteria = enableCriteria;
            CampaignInfo = campaignInfo;
            ContentSource = templateSource;
        }

        public bool Enabled => _enableCriteria.Evaluate();

        public CampaignInfo CampaignInfo { get; }

        public ScheduleType ScheduleType { get; }

        public ContentSource ContentSource { get; }

        public override bool Equals(object obj)
        {
            if (!(obj is Configuration other))
            {
                return false;
            }

            // The criteria are compared by reference, because == on an interface type never calls
            // an overloaded operator. Campaign info goes through the static object.Equals, which
            // treats two nulls as equal.
            return ScheduleType == other.ScheduleType
                   && _enableCriteria == other._enableCriteria
                   && Equals(CampaignInfo, other.CampaignInfo)
                   && ContentSource == other.ContentSource;
        }

        /// <summary>
        /// The tuple hash combines the same four values that Equals compares, so equal
        /// configurations hash alike.
        /// </summary>
        public override int GetHashCode() =>
            (ScheduleType, _enableCriteria, CampaignInfo, ContentSource).GetHashCode();
    }
}
