/*
 * Reports whether VPN traffic use has passed its limit. It asks the VPN service for traffic data
 * and blocks the calling thread until the data arrives.
 */
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Core.Services.Vpn;
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments;
using DryIocAttributes;
using System;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Vpn
{
    [ExportEx(typeof(IVpnTrafficInfoProvider))]
    internal class VpnTrafficInfoProvider : IVpnTrafficInfoProvider
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<VpnTrafficInfoProvider>(Component.Core);
        private readonly IVpnService _vpnService;

        public VpnTrafficInfoProvider(IVpnService vpnService)
        {
            _vpnService = vpnService;
        }

        public bool IsTrafficLimitReached()
        {
            var maybe = FetchTrafficData().GetAwaiter().GetResult();
            return maybe.MatchOrDefault(
                trafficData => trafficData.TrafficLimit > 0 && trafficData.UsedTraffic > trafficData.TrafficLimit,
                false);
        }

        private async Task<Maybe<TrafficData>> FetchTrafficData()
        {
            try
            {
                return (await _vpnService.Request("traffic/get"))?.ToObject<TrafficData>();
            }
            catch (Exception e)
            {
                // Request failures and conversion errors both end here and give None.
                _logger.Error(e, "Failed to get traffic information");
            }

            return Maybe.None;
        }
    }
}
