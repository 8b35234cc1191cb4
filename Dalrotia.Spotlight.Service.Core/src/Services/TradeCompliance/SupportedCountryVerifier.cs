/*
 * Derives a trade compliance status from the current country. Each country info from the
 * provider's feed becomes Blocked when the country is under embargo and Allowed otherwise. An
 * empty info gives Unknown, and the status also starts as Unknown before the feed emits. Tracking
 * and report storage are passed on to the base class.
 */
using System.Reactive.Linq;
using Dalrotia.Spotlight.Common.Interface.Services.CountryInfo;
using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance;
using Dalrotia.Spotlight.Core.Reactive;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services.TradeCompliance
{
    [ExportEx(typeof(ITradeComplianceVerifier))]
    internal sealed class SupportedCountryVerifier : TradeComplianceVerifierBase
    {
        public SupportedCountryVerifier(ICountryInfoProvider countryInfoProvider, ITradeComplianceTracker tracker, ITradeComplianceReportStorage reportStorage)
            : base(tracker, reportStorage, countryInfoProvider
                .CurrentCountryInfoFeed
                .Select(info => info.MatchOrDefault(i => i.IsUnderEmbargo ? TradeComplianceStatus.Blocked : TradeComplianceStatus.Allowed, TradeComplianceStatus.Unknown))
                .ToProperty(TradeComplianceStatus.Unknown))
        {
        }
    }
}
