/*
 * Finds the license to renew among the current and past paid licenses. GetLast prefers the main
 * license when it is paid. Otherwise it falls back to the most recent paid entry in the license
 * history. Retrieve converts that license into payment details and ignores the trigger and action.
 * The priority comparer ranks this handler third, after the action-properties and trigger-history
 * handlers.
 */
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Service.Core.Services.Licensing.Expiration;
using Dalrotia.Spotlight.Service.Licensing;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Renewal
{
    [ExportEx(typeof(ILicenseRetrievalHandler))]
    [ExportEx(typeof(IHistoryLicenseRetrievalStrategy))]
    internal class LicenseHistorySourceHandler : ILicenseRetrievalHandler, IHistoryLicenseRetrievalStrategy, IPaidLicenseRetrievalStrategy
    {
        private readonly IReadonlyLicenseHistoryStorage _licenseHistory;
        private readonly ILicenseProvider _licenseProvider;
        private readonly IPaymentLicenseDetailsConverter _converter;

        public LicenseHistorySourceHandler(IReadonlyLicenseHistoryStorage licenseHistory, ILicenseProvider licenseProvider, IPaymentLicenseDetailsConverter converter)
        {
            _licenseHistory = licenseHistory;
            _licenseProvider = licenseProvider;
            _converter = converter;
        }

        public Maybe<PaymentLicenseDetails> Retrieve(Spotlight.Common.Interface.Notifications.Trigger trigger, NotificationAction action)
        {
            // The result is None when neither the main license nor the history yields a paid
            // license.
            return GetLast().Select(licenseToRenew => _converter.Convert(licenseToRenew));
        }

        public Maybe<LicenseInformation> GetLast()
        {
            // The history is used only as a fallback, so a paid main license always wins over any
            // stored entry.
            return GetPaidMainLicense().ValueOrMaybe(GetPreviousPaidLicense);
        }

        private Maybe<LicenseInformation> GetPaidMainLicense()
        {
            LicenseInformation license = _licenseProvider.GetMainLicense();
            // Only the Paid type qualifies, so a trial or any other type falls through to the
            // history lookup.
            if (license.Type != LicenseType.Paid)
            {
                return Maybe.None;
            }

            // The license is returned through the implicit conversion to a Maybe that holds a
            // value.
            return license;
        }

        private Maybe<LicenseInformation> GetPreviousPaidLicense()
        {
            Maybe<LicenseEntry> lastPrimeLicense = _licenseHistory.GetLastLicense(LicenseType.Paid);
            // Only the license inside the history entry is kept, and the entry's other data is
            // dropped.
            return lastPrimeLicense.Select(l => l.License);
        }
    }
}
