/*
 * Maps connect-service license information to the NCP License command object, copying identifiers
 * and dates and adding the remaining days and a warning flag. The day count comes from the
 * property extractor's time until expiration and feeds both RemainingDays and the warning
 * decision. Only non-trial subscription licenses can be in the warning state.
 */
using Dalrotia.Acp.Resources.Common;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Spotlight.Common.Interface.Connect;
using DryIocAttributes;
using License = Dalrotia.Oxygen.Ncp.Commands.License;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Operations
{
    [ExportEx(typeof(ILicenseConverter))]
    public class LicenseConverter : ILicenseConverter
    {
        private readonly ILicensePropertyExtractor _licensePropertyExtractor;
        
        public LicenseConverter(ILicensePropertyExtractor licensePropertyExtractor)
        {
            _licensePropertyExtractor = licensePropertyExtractor;
        }

        public License Convert(Acp.Resources.ConnectClient.LicenseInformation license)
        {
            var totalDays = GetTotalDaysUntilExpiration(license);

            return new License
            {
                LicenseId = license.LicenseId,
                ExpirationDate = license.GetExpirationDateAsUtc(),
                IsExpired = _licensePropertyExtractor.IsExpired(license),
                ProductId = license.App?.Id,
                LicenseType = license.Type.ToString(),
                SubscriptionType = license.SubscriptionType,
                Subscription = System.Convert.ToInt32(license.Subscription),
                SeatLimit = license.DevicesLimit,                
                CreationDate = license.GetCreationDateAsUtc(),
                RemainingDays = totalDays,
                IsWarning = IsWarningState(license, totalDays)
            };
        }

        private long GetTotalDaysUntilExpiration(Acp.Resources.ConnectClient.LicenseInformation license)
        {
            // The cast truncates toward zero: 2.9 days gives 2, and -0.5 days gives 0.
            return (long)_licensePropertyExtractor.GetTimeUntilExpiration(license).TotalDays;
        }
        
        private static bool IsWarningState(Acp.Resources.ConnectClient.LicenseInformation license,
            long remainingDays)
        {
            // Perpetual or other non-subscription types and trials never warn, whatever their
            // remaining days.
            if (license.Type != LicenseType.Subscription || license.IsTrial())
            {
                return false;
            }

            // Monthly subscriptions warn only in their last three days: 4 remaining days gives
            // false, 3 falls through to the range check and gives true.
            if (license.SubscriptionType.StartsWith("monthly", System.StringComparison.OrdinalIgnoreCase)
                && remainingDays > 3)
            {
                return false;
            }

            // Other subscriptions warn from 30 days before expiry until 60 days after it: 30 and
            // -60 give true, 31 and -61 give false.
            return remainingDays <= 30 && remainingDays >= -60;
        }
    }
}
