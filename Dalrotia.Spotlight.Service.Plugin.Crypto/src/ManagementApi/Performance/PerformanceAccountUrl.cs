/*
 * Builds the performance service URIs for a Selsarex account from the environment domain with
 * "/perf" appended; the rigs URI is derived from the account URI, so both always share one base.
 */
using System;
using Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces;
using Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces.Supplemental;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Performance
{
    [ExportEx(typeof(IPerformanceAccountUrl), IfAlreadyExported.Throw)]
    public class PerformanceAccountUrl : IPerformanceAccountUrl
    {
        private readonly ICryptoEnvironmentProvider _environmentProvider;

        public PerformanceAccountUrl(ICryptoEnvironmentProvider environmentProvider)
        {
            _environmentProvider = environmentProvider;
        }

        /// <summary>
        /// Re-read on every call rather than cached, so each URI uses the provider's current
        /// domain.
        /// </summary>
        private string Domain => $"{_environmentProvider.Domain}/perf";

        public Uri Path(SelsarexAccountId account)
        {
            // The result has the form "{domain}/perf/api/mining/user/{guid}".
            return new Uri($"{Domain}/api/mining/user/{account.Guid}");
        }

        public Uri AllRigsPath(SelsarexAccountId account)
        {
            // AbsoluteUri is the escaped form of the account path, with "/rigs" added to it.
            return new Uri(Path(account).AbsoluteUri + "/rigs");
        }
    }
}
