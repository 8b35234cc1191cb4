/*
 * Answers expiry questions about a license against the current UTC time from the injected clock.
 */
using System;
using Dalrotia.Acp.Resources.Common;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Utils.Timer;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Licensing
{
    [ExportEx(typeof(ILicensePropertyExtractor))]
    internal class LicensePropertyExtractor : ILicensePropertyExtractor
    {
        private readonly IClock _clock;

        public LicensePropertyExtractor(IClock clock)
        {
            _clock = clock;
        }

        public bool IsExpired(LicenseBase license)
        {
            Guard.NotNull(license, nameof(license));

            // The Expired flag wins over any date.
            if (license.Expired)
            {
                return true;
            }

            var licenseExpiration = license.GetExpirationDateAsUtc();
            // An UNKNOWN license whose expiration reads as DateTime.MinValue is never treated as
            // expired by date.
            if (licenseExpiration == DateTime.MinValue && license.Type == LicenseType.UNKNOWN)
            {
                return false;
            }

            // Only a date strictly earlier than now counts as expired.
            return licenseExpiration < _clock.UtcNow;
        }

        public TimeSpan GetTimeUntilExpiration(LicenseBase license)
        {
            Guard.NotNull(license, nameof(license));

            var licenseExpiration = license.GetExpirationDateAsUtc();
            // The same UNKNOWN-with-MinValue case returns zero. Otherwise the span turns negative
            // once the date has passed; for example, a license that expired a day ago gives minus
            // one day.
            return licenseExpiration == DateTime.MinValue && license.Type == LicenseType.UNKNOWN
                       ? TimeSpan.Zero
                       : licenseExpiration.Subtract(_clock.UtcNow);
        }
    }
}
