using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Dalrotia.Common.Guards;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Service.Core.Utils.CommandLine;
using DryIocAttributes;
using Newtonsoft.Json.Linq;

namespace Dalrotia.Spotlight.Service.Core.Notifications
{
    /// <summary>
    /// Extracts parameters from the <see cref="NotificationAction.Parameters"/> node
    /// in order to be compatible with the <see cref="IAdditionalParametersProvider"/>
    /// expected parameters type and extend the default <see cref="INotificationActionService"/> behavior.
    /// This class is required in order to extend the current default <see cref="INotificationActionService"/> implementation
    /// used for all notification actions, with other actions that require additional parameters.
    /// </summary>
    /// <remarks>
    /// The class should be called but require refactoring to differentiate
    /// the default notification actions from the ones requiring additional information.
    /// Example: Notification deep link action.
    /// </remarks>
    [TransientReuse]
    [ExportEx(typeof(INotificationActionParametersProvider))]
    internal sealed class NotificationActionParametersProvider : INotificationActionParametersProvider, IAdditionalParametersProvider
    {
        private readonly NotificationAction _notificationAction;

        /// <summary>
        /// Returns a fresh dictionary on every access, so callers never share one instance.
        /// </summary>
        private static IReadOnlyDictionary<string, string> Empty => new Dictionary<string, string>();

        public NotificationActionParametersProvider(NotificationAction notificationAction)
        {
            _notificationAction = Guard.NotNull(notificationAction, nameof(notificationAction));
        }

        public IReadOnlyDictionary<string, string> GetAdditionalParameters()
        {
            // A missing Parameters node or a missing "query_params" entry gives an empty result
            // rather than null.
            if (_notificationAction.Parameters == null || !_notificationAction.Parameters.TryGetValue("query_params", out var textQueryParameters))
            {
                return Empty;
            }

            // Entries that cannot be converted are dropped. A duplicate key makes ToDictionary
            // throw.
            return textQueryParameters.Children<JProperty>().Select(ConvertToKeyValue).GetItemsWithValue().ToDictionary(item => item.Item1, item => item.Item2);
        }

        private static Maybe<(string, string)> ConvertToKeyValue(JProperty property)
        {
            string key = property.Name;
            // Keeps only named properties with a scalar value whose invariant-culture text is not
            // blank. For example, true becomes "True" and 1.5 becomes "1.5".
            if (!string.IsNullOrWhiteSpace(key)
                && property.Value is JValue value
                && IsValueTypeAllowed(value.Type)
                && TryGetValue(value, out string strValue))
            {
                return (key, strValue);
            }

            return Maybe.None;
        }

        private static bool TryGetValue(IConvertible source, out string value)
        {
            // Uses the invariant culture so decimals always use a dot, whatever the machine
            // locale.
            value = source.ToString(CultureInfo.InvariantCulture);
            return !string.IsNullOrWhiteSpace(value);
        }

        private static bool IsValueTypeAllowed(JTokenType valueType)
        {
            // Null, object, array and date values are rejected.
            switch (valueType)
            {
                // For now only simple values are expected to be used as query parameters
                case JTokenType.Boolean:
                case JTokenType.Float:
                case JTokenType.Integer:
                case JTokenType.String:
                    return true;
                default:
                    return false;
            }
        }
    }
}
