/*
 * Met when the product was installed at most 30 days ago.
 */
using System;
using Dalrotia.Spotlight.Common.Utils;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.StartPage.Conditions
{
    [ExportEx(typeof(IRecentlyInstalledCondition))]
    internal class RecentlyInstalledCondition : IRecentlyInstalledCondition
    {
        private readonly ISpotlightInstallationDate _spotlightInstallationDate;

        public RecentlyInstalledCondition(ISpotlightInstallationDate spotlightInstallationDate)
        {
            _spotlightInstallationDate = spotlightInstallationDate;
        }

        public bool IsMet()
        {
            // An unknown elapsed time becomes TimeSpan.MaxValue, which exceeds 30 days, so no
            // known install date means not met; exactly 30 days still counts.
            return _spotlightInstallationDate.ElapsedTime.ValueOr(TimeSpan.MaxValue) <= TimeSpan.FromDays(30);
        }
    }
}
