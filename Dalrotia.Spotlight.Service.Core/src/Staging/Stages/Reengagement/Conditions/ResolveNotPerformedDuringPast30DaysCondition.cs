/*
 * Decides whether the LastResolve timestamp in global settings is more than 30 days old, and
 * treats a missing value as met.
 */
using System;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;
using System.ComponentModel.Composition;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Reengagement.Conditions
{
    [Export(typeof(IResolveNotPerformedDuringPast30DaysCondition))]
    internal sealed class ResolveNotPerformedDuringPast30DaysCondition : IResolveNotPerformedDuringPast30DaysCondition
    {
        private readonly IGlobalSettings _globalSettings;
        private readonly IClock _clock;

        public ResolveNotPerformedDuringPast30DaysCondition(IGlobalSettings globalSettings, IClock clock)
        {
            _globalSettings = globalSettings;
            _clock = clock;
        }

        public bool IsMet()
        {
            if (_globalSettings.Read<DateTime?>(SettingsSections.UserRecommendations, "LastResolve", null) is
                DateTime lastResolve)
            {
                var date = _clock.Now.Date;
                // Both sides are cut to midnight, so only calendar days count: a last resolve on
                // the 1st and today on the 31st gives exactly 30 days, which is not greater than
                // 30 and returns false, while the next day gives 31 and true.
                TimeSpan sinceLastResolve = date.Subtract(lastResolve.Date);
                return sinceLastResolve > TimeSpan.FromDays(30.0);
            }

            // A missing or null setting counts as met.
            return true;
        }
    }
}
