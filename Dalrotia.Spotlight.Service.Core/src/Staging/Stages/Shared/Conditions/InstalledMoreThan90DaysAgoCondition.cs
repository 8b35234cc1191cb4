/*
 * Reports whether the install age exceeds 90 days, mirroring the 30-day condition with a longer
 * threshold.
 */
using System;
using Dalrotia.Spotlight.Common.Utils;
using DryIocAttributes;
using System.ComponentModel.Composition;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Shared.Conditions
{
    [Export(typeof(IInstalledMoreThan90DaysAgoCondition))]
    internal sealed class InstalledMoreThan90DaysAgoCondition : IInstalledMoreThan90DaysAgoCondition
    {
        private readonly ISpotlightInstallationDate _spotlightInstallationDate;

        public InstalledMoreThan90DaysAgoCondition(ISpotlightInstallationDate spotlightInstallationDate)
        {
            _spotlightInstallationDate = spotlightInstallationDate;
        }

        /// <summary>
        /// Full TimeSpans are compared, so hours count, not just calendar days. For example, 90
        /// days and one hour passes, while 89 days fails.
        /// </summary>
        public bool IsMet()
        {
            // As with the 30-day rule, a missing install date passes; exactly 90 days does not.
            return _spotlightInstallationDate.ElapsedTime.ValueOr(TimeSpan.MaxValue) > TimeSpan.FromDays(90.0);
        }
    }
}
