/*
 * Reports whether the recorded install age exceeds 30 days, as read from the installation-date
 * service.
 */
using System;
using Dalrotia.Spotlight.Common.Utils;
using DryIocAttributes;
using System.ComponentModel.Composition;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Shared.Conditions
{
    [Export(typeof(IInstalledMoreThan30DaysAgoCondition))]
    internal sealed class InstalledMoreThan30DaysAgoCondition : IInstalledMoreThan30DaysAgoCondition
    {
        private readonly ISpotlightInstallationDate _spotlightInstallationDate;

        public InstalledMoreThan30DaysAgoCondition(ISpotlightInstallationDate spotlightInstallationDate)
        {
            _spotlightInstallationDate = spotlightInstallationDate;
        }

        /// <summary>
        /// The comparison is strict: exactly 30 days elapsed fails, and 30 days plus one tick
        /// passes.
        /// </summary>
        public bool IsMet()
        {
            // An unknown install date becomes TimeSpan.MaxValue, so it counts as installed long
            // ago.
            return _spotlightInstallationDate.ElapsedTime.ValueOr(TimeSpan.MaxValue) > TimeSpan.FromDays(30.0);
        }
    }
}
