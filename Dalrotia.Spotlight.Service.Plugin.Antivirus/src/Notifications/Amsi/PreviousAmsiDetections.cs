/*
 * Suppresses repeated AMSI detections of the same data. A detection is a duplicate when its data
 * hash was recorded less than 30 seconds earlier by the clock. Each check first removes entries
 * older than 30 seconds, then either reports a duplicate or records the hash at the current time.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Notifications.Amsi
{
    using System;
    using System.Collections.Concurrent;
    using System.Linq;
    using Dalrotia.Spotlight.Common.Utils.Timer;
    using DryIocAttributes;
    using Spotlight.Plugin.Antivirus.Interface.Common;

    [ExportEx(typeof(IPreviousAmsiDetections))]
    internal class PreviousAmsiDetections : IPreviousAmsiDetections
    {
        private readonly ConcurrentDictionary<string, DateTime> _previousDetections = new ConcurrentDictionary<string, DateTime>();
        private static readonly TimeSpan _maxDelay = TimeSpan.FromSeconds(30);
        private readonly IClock _clock;

        public PreviousAmsiDetections(IClock clock)
        {
            _clock = clock;
        }

        public bool IsDuplicate(AmsiDetection detection)
        {
            CleanUp();

            // A duplicate does not refresh the stored time, so the window counts from the last
            // non-duplicate. With a hash recorded at 0s, checks at 10s and 25s are duplicates. At
            // exactly 30s CleanUp keeps the entry (strict >), but 30 < 30 fails, so the time is
            // updated and false is returned.
            if (_previousDetections.TryGetValue(detection.DataHash, out var dateTime) && (_clock.UtcNow - dateTime) < _maxDelay)
            {
                return true;
            }

            _previousDetections.AddOrUpdate(
                detection.DataHash,
                (h) => _clock.UtcNow,
                (h, t) => _clock.UtcNow);

            return false;
        }

        private void CleanUp()
        {
            var itemsToClean = _previousDetections
                .Where(entry => (_clock.UtcNow - entry.Value) > _maxDelay)
                .Select(entry => entry.Key).ToList();

            foreach (var dataHash in itemsToClean)
            {
                _previousDetections.TryRemove(dataHash, out _);
            }
        }
    }
}
