/*
 * Returns the main license only when it is a trial that started more than seven days ago. The
 * start date is not read from the license. It is derived backwards from the expiration date minus
 * the runtime, with months taken as 30 days. A runtime unit other than "months" or "days" gives no
 * start date, and so no license.
 */
using System;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Licensing;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Trial
{
    [ExportEx(typeof(ITriggerLicenseProvider))]
    public class TriggerLicenseProvider : ITriggerLicenseProvider
    {
        /// <summary>
        /// The comparison is strict, so a trial that is exactly seven days old does not yet
        /// qualify.
        /// </summary>
        private static readonly TimeSpan MinimumDurationSinceBeingTrial = TimeSpan.FromDays(7);

        private readonly ILicenseProvider _licenseProvider;
        private readonly IClock _clock;

        public TriggerLicenseProvider(ILicenseProvider licenseProvider, IClock clock)
        {
            _licenseProvider = licenseProvider;
            _clock = clock;
        }

        public Maybe<LicenseInformation> GetLicense()
        {
            var license = _licenseProvider.GetMainLicense();

            if (!license.IsTrial() || !TakenAtLeastAgo(license, MinimumDurationSinceBeingTrial))
            {
                return Maybe<LicenseInformation>.None;
            }

            return license;
        }

        private bool TakenAtLeastAgo(LicenseInformation license, TimeSpan timeSpan)
        {
            var licenseStartDate = GetLicenseStartDate(license);

            return licenseStartDate.Match(
                licenseStartDate1 => _clock.UtcNow - licenseStartDate1 > timeSpan,
                () => false
            );
        }

        private Maybe<DateTime> GetLicenseStartDate(LicenseInformation license)
        {
            var expirationDate = license.GetExpirationDateAsUtc();
            TimeSpan runtimeUnitTimeSpan;

            // The unit match is case-sensitive, so "Months" falls to the default and yields None.
            switch (license.RuntimeUnit)
            {
                case "months":
                    // A month is approximated as 30 days regardless of the calendar.
                    runtimeUnitTimeSpan = TimeSpan.FromDays(30);
                    break;

                case "days":
                    runtimeUnitTimeSpan = TimeSpan.FromDays(1);
                    break;

                default:
                    return Maybe.None;
            }

            // The runtime scales the unit. For example, runtime 1 in months is 30 days, so a
            // license expiring 14 days from now started 16 days ago and qualifies.
            var totalRuntimeTimeSpan = TimeSpan.FromTicks(runtimeUnitTimeSpan.Ticks * license.Runtime);

            // The start date is returned through the implicit conversion from DateTime to Maybe.
            return expirationDate - totalRuntimeTimeSpan;
        }
    }
}
