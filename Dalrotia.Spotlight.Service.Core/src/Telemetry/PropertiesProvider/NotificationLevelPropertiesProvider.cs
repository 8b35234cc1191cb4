/*
 * Exposes the current notification level as the single "Notification Level" telemetry property.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Telemetry;
using Dalrotia.Spotlight.Common.Utils.Notifications;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Telemetry.PropertiesProvider
{
    [ExportEx(typeof(IDynamicPropertiesProvider))]
    public class NotificationLevelPropertiesProvider : IDynamicPropertiesProvider
    {
        private readonly INotificationsSettings _settings;

        public NotificationLevelPropertiesProvider(INotificationsSettings settings)
        {
            _settings = settings;
        }

        /// <summary>
        /// The setting is read on each call, so a change shows up in the next report; the value is
        /// passed as stored.
        /// </summary>
        public IEnumerable<KeyValuePair<string, object>> GetProperties() =>
            new[] {new KeyValuePair<string, object>("Notification Level",  _settings.NotificationLevel)};
    }
}
