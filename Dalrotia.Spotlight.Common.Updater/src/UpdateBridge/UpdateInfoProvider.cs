/*
 * Supplies the list of available updates, either fresh from the bridge or from a short-lived
 * cache. Get always queries the bridge and stores the result with a timestamp. GetCached takes the
 * stored result and uses it only if it is non-empty and at most five minutes old. Otherwise it
 * queries the bridge without storing the answer. Taking the stored result deletes it, so one
 * cached result serves at most one GetCached call.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Updater.UpdateBridge.Dto;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Timer;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Common.Updater.UpdateBridge
{
    [ExportEx(typeof(IUpdateInfoProvider))]
    internal sealed class UpdateInfoProvider : IUpdateInfoProvider
    {
        private readonly IUpdateBridge _updateBridge;

        private readonly IUpdateInfoStorage _storage;

        private readonly IClock _clock;

        private readonly ILogger _logger = LoggerFactory.GetLogger<UpdateInfoProvider>();

        public UpdateInfoProvider(IUpdateBridge updateBridge, IUpdateInfoStorage storage, IClock clock)
        {
            _updateBridge = updateBridge;
            _storage = storage;
            _clock = clock;
        }
        
        public IReadOnlyCollection<UpdateInfo> Get()
        {
            var info = GetFromUpdateBridge();
            // Storage ignores an empty list, so a check that finds no updates leaves no cache
            // entry.
            _storage.Push(ToStorageDto(info));
            return info;
        }

        public IReadOnlyCollection<UpdateInfo> GetCached()
        {
            var cachedInfo = _storage.Pop();
            cachedInfo = cachedInfo.Where(IsNotExpired);
            return cachedInfo.Match<IReadOnlyCollection<UpdateInfo>>(some =>
            {
                _logger.Debug("Using cached update info");
                // Materialized into an array so the caller gets a fixed collection.
                return some.UpdateInfo.Select(ToUpdateInfo).ToArray();
            }, GetFromUpdateBridge);
        }

        private IReadOnlyCollection<UpdateInfo> GetFromUpdateBridge()
        {
            _logger.Debug("Getting update info from update bridge");
            return _updateBridge.GetUpdateInfos().ToArray();
        }

        private bool IsNotExpired(UpdateInfoStorageDto dto)
        {
            // The cutoff is inclusive: a result stored 4 or exactly 5 minutes ago is used, one
            // stored 6 minutes ago is not. An empty list always counts as expired.
            return dto.UpdateInfo.Count > 0 && dto.Time >= _clock.UtcNow.AddMinutes(-5.0);
        }

        private static UpdateInfo ToUpdateInfo(UpdateInfoDto dto)
        {
            return new UpdateInfo(dto.ComponentId, dto.FileName, dto.DownloadUrl);
        }

        private UpdateInfoStorageDto ToStorageDto(IEnumerable<UpdateInfo> info)
        {
            return new UpdateInfoStorageDto
            {
                UpdateInfo = info.Select(ToDto).ToList(),
                Time = _clock.UtcNow
            };
        }

        private static UpdateInfoDto ToDto(UpdateInfo info)
        {
            return new UpdateInfoDto
            {
                FileName = info.FileName,
                ComponentId = info.ComponentId,
                DownloadUrl = info.DownloadUrl
            };
        }
    }
}
