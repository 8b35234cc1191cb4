/*
 * Scheduler executor that checks for an active marketing campaign under a fixed trigger and raises
 * a trigger-created event through the base notification provider only when such a campaign exists.
 * It is exported both as a notification provider and as a scheduler executor.
 */
using System;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Service.Core.Scheduler;
using Dalrotia.Spotlight.Service.Plugin.Interface.Notifications;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Notifications
{
    [ExportEx(typeof(INotificationProvider))]
    [ExportEx(typeof(ISchedulerExecutor))]
    public class MarketingNotificationProvider : BaseNotificationProvider, ISchedulerExecutor
    {
        private readonly ICampaignProvider _campaignProvider;

        public MarketingNotificationProvider(ICampaignProvider campaignProvider)
        {
            _campaignProvider = campaignProvider;
        }

        public Guid ExecutorId => Definitions.Executors[TaskExecutor.MarketingTrigger];

        public bool CanExecute(ExecuteMode mode, string arguments)
        {
            return true;
        }

        public bool Execute(ExecuteMode mode, string arguments)
        {
            Trigger trigger = Trigger.Create("spotlight_weekly_marketing_message");
            // The campaign found is discarded; only whether one is active matters here.
            _campaignProvider.GetActiveCampaign(trigger).MatchSome(
                _ =>
                    {
                        RaiseTriggerCreated(trigger);
                    });

            // Returns true whether or not a campaign was found.
            return true;
        }

        public bool IsValidJob(ExecuteMode mode, string arguments)
        {
            return true;
        }
    }
}
