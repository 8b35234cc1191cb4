/*
 * Builds the per-rig performance URLs under the environment domain plus "/perf". For example,
 * account guid g and rig id r give {domain}/perf/api/mining/user/g/rig/r, and StatsSubPath appends
 * "/stats".
 */
using System;
using Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces;
using Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces.Supplemental;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Performance
{
    [ExportEx(typeof(IPerformanceRigUrl), IfAlreadyExported.Throw)]
    public class PerformanceRigUrl : IPerformanceRigUrl
    {
        private readonly ICryptoEnvironmentProvider _environmentProvider;

        public PerformanceRigUrl(ICryptoEnvironmentProvider environmentProvider)
        {
            _environmentProvider = environmentProvider;
        }

        /// <summary>
        /// The guid and rig id are inserted as they are; new Uri throws UriFormatException if the
        /// resulting text is not an absolute URI.
        /// </summary>
        public Uri Path(SelsarexAccountId account, RigId rig)
        {
            return new Uri($"{Domain}/api/mining/user/{account.Guid}/rig/{rig.Value}");
        }

        public Uri StatsSubPath(SelsarexAccountId account, RigId rig)
        {
            return new Uri($"{Domain}/api/mining/user/{account.Guid}/rig/{rig.Value}/stats");
        }

        /// <summary>
        /// Read from the provider on every call, so a changed environment domain shows in the next
        /// URL built.
        /// </summary>
        private string Domain => $"{_environmentProvider.Domain}/perf";
    }
}
