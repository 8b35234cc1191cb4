/*
 * Turns the current-country feed into a trade compliance status. Each country update becomes
 * Verified when its region equals India and NA otherwise. An update carrying no country info, or
 * the time before any update, yields Unknown. The status is a reactive property built once in the
 * constructor and disposed with the verifier.
 */
using System.Globalization;
using System.Reactive.Linq;
using Dalrotia.Spotlight.Common.Interface.Services.CountryInfo;
using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance;
using Dalrotia.Spotlight.Core.Reactive;
using Dalrotia.Spotlight.Service.Core.Services.TradeCompliance;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Vpn.TradeCompliance
{
    [ExportEx]
    internal sealed class VpnCountryFeatureVerifier : ITradeComplianceVerifier
    {
        private static readonly RegionInfo IndiaRegion = new RegionInfo(@"IN");

        public VpnCountryFeatureVerifier(ICountryInfoProvider countryInfoProvider)
        {
            Status = countryInfoProvider
                .CurrentCountryInfoFeed
                .Select(
                    x => x.Select(ToStatus)
                        .ValueOr(TradeComplianceStatus.Unknown)
                ).ToProperty(TradeComplianceStatus.Unknown);
        }

        public IReactiveProperty<TradeComplianceStatus> Status { get; }

        public void Dispose()
        {
            Status.Dispose();
        }

        private static TradeComplianceStatus ToStatus(ICountryInfo info)
        {
            // The static object.Equals gives false for a null region, so such info maps to NA.
            // RegionInfo compares by region name, so any RegionInfo for "IN" matches, not only
            // this instance.
            return Equals(info.Region, IndiaRegion)
                ? TradeComplianceStatus.Verified
                : TradeComplianceStatus.NA;
        }
    }
}
