/*
 * Estimates when the main license was last bought, stepping back from its expiration date in whole
 * license terms until the result is no later than today, and is met when that estimate falls
 * before a base date. The base date comes from a registry value when it parses, otherwise from a
 * fixed UTC date set in the constructor.
 */
using System;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Licensing;
using DryIocAttributes;
using ConnectLicenseInformation = Dalrotia.Acp.Resources.ConnectClient.LicenseInformation;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.WelcomePageActivate.Conditions
{
    [ExportEx(typeof(ILicensePurchasedBeforeBaseDateCondition))]
    internal sealed class LicensePurchasedBeforeBaseDateCondition : ILicensePurchasedBeforeBaseDateCondition
    {
        private readonly ILicenseProvider _licenseProvider;
        private readonly IRegistry _registry;
        private readonly IClock _clock;
        private readonly DateTime _baseDateUtc;

        public LicensePurchasedBeforeBaseDateCondition(ILicenseProvider licenseProvider, IRegistry registry, IClock clock)
        {
            _licenseProvider = licenseProvider;
            _registry = registry;
            _clock = clock;
            _baseDateUtc = new DateTime(2020, 9, 16, 0, 0, 0, DateTimeKind.Utc);
        }

        public bool IsMet()
        {
            var license = _licenseProvider.GetMainLicense();

            // Without a runtime unit or a positive runtime no term length can be found, so the
            // license does not count.
            if (string.IsNullOrEmpty(license.RuntimeUnit) || license.Runtime <= 0)
            {
                return false;
            }

            var licenseDuration = GetLicenseDuration(license);

            // Units other than months or days give a zero term, which could never move the date
            // back.
            if (licenseDuration == TimeSpan.Zero)
            {
                return false;
            }

            var licensePurchaseDateUtc = license.GetExpirationDateAsUtc();
            var nowDateUtc = _clock.UtcNow.Date;

            // Example: a 12-month license expiring 10 months from today steps back once, to 2
            // months ago; one that expired 3 months ago also steps back once, to 15 months ago,
            // since the loop always runs at least once.
            do
            {
                licensePurchaseDateUtc -= licenseDuration;
            } while (licensePurchaseDateUtc > nowDateUtc);

            return licensePurchaseDateUtc < GetBaseDateUtc();
        }

        public DateTime GetBaseDateUtc()
        {
            return GetBaseDateFromRegistry().ValueOr(_baseDateUtc);
        }

        private Maybe<DateTime> GetBaseDateFromRegistry()
        {
            var value = _registry.GetValue(ProductDefinitions.RegKey, "ActivateAvIsecBaseDate", string.Empty) as string;

            if (string.IsNullOrWhiteSpace(value) == false && DateTime.TryParse(value, out var date))
            {
                // A parsed local time is shifted to UTC to compare with the UTC estimate; other
                // kinds are used as parsed.
                return (date.Kind == DateTimeKind.Local ? date.ToUniversalTime() : date);
            }

            return Maybe<DateTime>.None;
        }

        private TimeSpan GetLicenseDuration(ConnectLicenseInformation license)
        {
            if (license.RuntimeUnit == "months")
            {
                var now = _clock.Now;

                // Measured from now, so a months term follows real month lengths rather than a
                // fixed day count.
                return now.AddMonths(license.Runtime) - now;
            }

            if (license.RuntimeUnit == "days")
            {
                return TimeSpan.FromDays(license.Runtime);
            }

            return TimeSpan.Zero;
        }
    }
}
