using System;
using Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces.Supplemental;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Performance
{
    /// <summary>
    /// Unlike the other URL providers, this one uses a fixed host rather than the environment
    /// provider's domain.
    /// </summary>
    [ExportEx(typeof(IPerformanceAccountUrl), IfAlreadyExported.Throw)]
    public class PerformanceAccountUrl : IPerformanceAccountUrl
    {
        private string Domain => "https://mining.service.example/perf";

        public Uri Path(SelsarexAccountId account)
        {
            return new Uri($"{Domain}/api/mining/user/{account.Guid}");
        }

        public Uri AllRigsPath(SelsarexAccountId account)
        {
            // AbsoluteUri is the escaped form of the account path, with "/rigs" added to it.
            return new Uri(Path(account).AbsoluteUri + "/rigs");
        }
    }
}
