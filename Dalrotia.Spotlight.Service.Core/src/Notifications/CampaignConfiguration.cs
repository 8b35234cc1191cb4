/*
 * Immutable value that holds a campaign's active period, optional schedule type and optional
 * impression cap, and compares by value.
 */
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.Service.Core.Notifications
{
    public class CampaignConfiguration
    {
        public CampaignConfiguration(TimeInterval period, ScheduleType? scheduleType, uint? maxImpressions)
        {
            ScheduleType = scheduleType;
            Period = period;
            MaxImpressions = maxImpressions;
        }

        public TimeInterval Period { get; }

        public ScheduleType? ScheduleType { get; }

        public uint? MaxImpressions { get; }

        public override bool Equals(object obj)
        {
            // Any object that is not a CampaignConfiguration, null included, is unequal.
            if (!(obj is CampaignConfiguration other))
            {
                return false;
            }

            return Period.Equals(other.Period)
                && ScheduleType == other.ScheduleType
                && MaxImpressions == other.MaxImpressions;
        }

        public override int GetHashCode()
        {
            // Hashes the same three members that Equals compares, so equal configurations hash
            // alike in dictionaries and sets.
            return (Period, ScheduleType, MaxImpressions).GetHashCode();
        }
    }
}
