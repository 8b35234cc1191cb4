/*
 * Wraps the backend's rig performance endpoints. Each method builds its URL from the account or
 * rig URL provider, sends the request through the shared HTTP client, and parses the JSON into an
 * internal response type. One of the ConvertFromResponse overloads then maps that type to the
 * public model. The read and update methods let no exception escape: they log a warning and return
 * a fallback (default value, false, 0 or null), and an empty body gives the same fallback. The two
 * delete methods instead throw when the client reports failure.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Service.Plugin.Crypto.GPU;
using Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces;
using Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces.Supplemental;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Newtonsoft.Json;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Performance
{
    [ExportEx(typeof(IPerformance), IfAlreadyExported.Throw)]
    public class Performance : IPerformance
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<Performance>(Component.Plugin);

        private readonly Internal.IHttpClient _http;
        private readonly IPerformanceAccountUrl _accountUrl;
        private readonly IPerformanceRigUrl _rigUrl;

        public Performance(Internal.IHttpClient http, IPerformanceAccountUrl accountUrl, IPerformanceRigUrl rigUrl)
        {
            _http = http;
            _accountUrl = accountUrl;
            _rigUrl = rigUrl;
        }

        /// <summary>
        /// A null gpu throws on gpu.Name inside the try, so it is logged and returns the default
        /// RigInfo like any other failure.
        /// </summary>
        public async Task<RigInfo> RegisterRigAsync(
            SelsarexAccountId selsarexGuid,
            RigId rigId,
            bool isMining,
            string rigName,
            IGpuAdapter gpu)
        {
            try
            {
                var rigArgs = new RigArgs
                {
                    Gpu = gpu.Name,
                    RigName = rigName,
                    IsMining = isMining
                };

                // POST to the rig's own path; the response body is parsed as the registered rig
                // and returned as a RigInfo.
                var str = await _http.PostAsync(
                     _rigUrl.Path(selsarexGuid, rigId),
                     rigArgs);

                if (string.IsNullOrEmpty(str))
                {
                    return default(RigInfo);
                }

                var result = JsonConvert.DeserializeObject<RigInfoResponse>(str);
                return ConvertFromResponse(result);
            }
            catch (System.Exception e)
            {
                _logger.Warning(e, "Failed to register rig in backend");
                return default(RigInfo);
            }
        }

        /// <summary>
        /// Unlike registration, gpu may be null here; the null-conditional then leaves Gpu null in
        /// the request arguments.
        /// </summary>
        public async Task<bool> UpdateRigAsync(SelsarexAccountId selsarexGuid, RigId rigId, bool isMining, string rigName = null, IGpuAdapter gpu = null)
        {
            try
            {
                var rigArgs = new RigArgs
                {
                    Gpu = gpu?.Name,
                    RigName = rigName,
                    IsMining = isMining
                };

                var str = await _http.PutAsync(
                    _rigUrl.Path(selsarexGuid, rigId), rigArgs);
                if (string.IsNullOrEmpty(str))
                {
                    return false;
                }

                var result = JsonConvert.DeserializeObject<RigInfoResponse>(str);
                var rig = ConvertFromResponse(result);
                // Success means the rig in the reply has the requested mining state. For example,
                // asking for isMining = true and getting back isMining = false yields false even
                // though the PUT itself went through.
                return rig.IsMining == isMining;
            }
            catch (System.Exception e)
            {
                _logger.Warning(e, "Failed to update rig in backend");
                return false;
            }
        }

        /// <summary>
        /// Returns the stats interval from the backend's reply, or 0 when the body is empty or any
        /// step throws.
        /// </summary>
        public async Task<int> UpdateRigStatsAsync(SelsarexAccountId selsarexGuid, RigId rigId, double hashRate)
        {
            try
            {
                var rigArgs = new UpdateRigStatsArgs { HashRate = hashRate };
                var str = await _http.PostAsync(
                    _rigUrl.StatsSubPath(selsarexGuid, rigId),
                    rigArgs);

                if (string.IsNullOrEmpty(str))
                {
                    return 0;
                }

                var result = JsonConvert.DeserializeObject<UpdateRigStatsResponse>(str);
                var rig = ConvertFromResponse(result);
                return rig.StatsInterval;
            }
            catch (System.Exception e)
            {
                _logger.Warning(e, "Failed to update rig stats in backend");
                return 0;
            }
        }

        public async Task<IEnumerable<RigStats>> GetAllRigsAsync(SelsarexAccountId selsarexGuid)
        {
            try
            {
                var str = await _http.GetAsync(_accountUrl.AllRigsPath(selsarexGuid));
                if (string.IsNullOrEmpty(str))
                {
                    return null;
                }

                var result = JsonConvert.DeserializeObject<AllRigResponse>(str);
                // Select is deferred, so ConvertFromResponse runs only when the caller enumerates,
                // after this try has exited; errors during mapping are not caught here. A null
                // Rigs list makes Select throw at once, inside the try, so it is caught.
                return result.Rigs.Select(ConvertFromResponse);
            }
            catch (System.Exception e)
            {
                _logger.Warning(e, "Failed to get all rigs from backend");
                return null;
            }
        }

        public async Task<RigStats> GetSingleRigAsync(SelsarexAccountId selsarexGuid, RigId rigId)
        {
            try
            {
                var str = await _http.GetAsync(_rigUrl.Path(selsarexGuid, rigId));
                if (string.IsNullOrEmpty(str))
                {
                    return default(RigStats);
                }

                // RigStatsResponse requires performanceSamples to be present (null allowed). A
                // body without it makes Json.NET throw, which lands in the catch below.
                var result = JsonConvert.DeserializeObject<RigStatsResponse>(str);
                return ConvertFromResponse(result);
            }
            catch (System.Exception e)
            {
                _logger.Warning(e, "Failed to get rig from backend");
                return default(RigStats);
            }
        }

        /// <summary>
        /// Unlike the methods above, failures are not swallowed: a false result from DeleteAsync
        /// becomes an exception, and exceptions from the client itself propagate.
        /// </summary>
        public async Task DeleteSingleRigAsync(SelsarexAccountId selsarexGuid, RigId rigId)
        {
            var result = await _http.DeleteAsync(_rigUrl.Path(selsarexGuid, rigId));
            if (!result)
            {
                throw new System.Exception("Delete failed");
            }
        }

        /// <summary>
        /// Deletes through the account-wide all-rigs path, the same URL that GetAllRigsAsync reads
        /// from.
        /// </summary>
        public async Task DeleteAllRigsAsync(SelsarexAccountId selsarexGuid)
        {
            var result = await _http.DeleteAsync(_accountUrl.AllRigsPath(selsarexGuid));
            if (!result)
            {
                throw new System.Exception("Delete failed");
            }
        }

        /// <summary>
        /// Copies the rig fields and wraps the raw id and wallet strings in RigId and
        /// WalletAddress; the compiler picks among the three overloads by the response type passed
        /// in.
        /// </summary>
        private static RigInfo ConvertFromResponse(RigInfoResponse rig)
        {
            return new RigInfo
            {
                CreateDate = rig.CreateDate,
                GpuName = rig.GpuName,
                Id = new RigId { Value = rig.Id },
                IsMining = rig.IsMining,
                LastModifiedDate = rig.LastModifiedDate,
                RegistrationDate = rig.RegistrationDate,
                RigName = rig.RigName,
                WalletId = new WalletAddress { Key = rig.WalletId }
            };
        }

        /// <summary>
        /// Same mapping as for RigInfo but without the wallet, and adding hash rate, shares per
        /// second and the samples list, which may be null.
        /// </summary>
        private static RigStats ConvertFromResponse(RigStatsResponse rig)
        {
            return new RigStats
            {
                CreateDate = rig.CreateDate,
                GpuName = rig.GpuName,
                Id = new RigId { Value = rig.Id },
                IsMining = rig.IsMining,
                LastModifiedDate = rig.LastModifiedDate,
                RegistrationDate = rig.RegistrationDate,
                RigName = rig.RigName,
                HashRate = rig.HashRate,
                SharesPerSecond = rig.SharesPerSecond,
                PerformanceSamples = rig.PerformanceSamples
            };
        }

        /// <summary>
        /// Only the interval is carried over, and UpdateRigStatsAsync reads it straight back.
        /// </summary>
        private static UpdateRigStats ConvertFromResponse(UpdateRigStatsResponse stats)
        {
            return new UpdateRigStats
            {
                StatsInterval = stats.StatsInterval
            };
        }
    }
}
