/*
 * Declares campaign info, an optional schedule type and a boolean active check.
 */
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.Service.Core.Notifications
{
    public interface ICampaign
    {
        CampaignInfo Info { get; }

        ScheduleType? ScheduleType { get; }

        bool IsActive();
    }
}
