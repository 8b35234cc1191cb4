namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Notifications.WebProtection
{
    using System;
    using System.Collections.Concurrent;
    using System.Linq;
    using Dalrotia.Spotlight.Common.Utils.Timer;
    using DryIocAttributes;

    /// <summary>
    /// Remembers each trigger and domain for 30 seconds, like the script-scan detections, so the
    /// same web protection notification raised again within that time is shown once.
    /// </summary>
    [ExportEx(typeof(INotificationThrottle))]
    internal class NotificationThrottle : INotificationThrottle
    {
        private readonly ConcurrentDictionary<(string, string), DateTime> _previousNotifications = new ConcurrentDictionary<(string, string), DateTime>();
        private static readonly TimeSpan _maxDelay = TimeSpan.FromSeconds(30);
        private readonly IClock _clock;

        public NotificationThrottle(IClock clock)
        {
            _clock = clock;
        }

        public bool ShouldBeThrottled(string triggerName, string domain)
        {
            CleanUp();
            var key = (triggerName, domain);
            if (_previousNotifications.TryGetValue(key, out var dateTime) && (_clock.UtcNow - dateTime) < _maxDelay)
            {
                return true;
            }

            _previousNotifications.AddOrUpdate(key, k => _clock.UtcNow, (k, t) => _clock.UtcNow);
            return false;
        }

        private void CleanUp()
        {
            var itemsToClean = _previousNotifications
                .Where(entry => (_clock.UtcNow - entry.Value) > _maxDelay)
                .Select(entry => entry.Key).ToList();
            foreach (var key in itemsToClean)
            {
                _previousNotifications.TryRemove(key, out _);
            }
        }
    }
}
