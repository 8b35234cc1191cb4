/*
 * Builds payment license details straight from the notification action's JSON parameters. All four
 * properties must be present with the expected JSON types. Otherwise the result is None, so the
 * retrieval chain can move on to other handlers. The trigger is not used.
 */
using Dalrotia.Common.Guards;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using DryIocAttributes;
using Newtonsoft.Json.Linq;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Renewal
{
    [ExportEx(typeof(ILicenseRetrievalHandler))]
    internal class NotificationActionPropertiesHandler : ILicenseRetrievalHandler
    {
        public Maybe<PaymentLicenseDetails> Retrieve(Trigger trigger, NotificationAction action)
        {
            Guard.NotNull(action, nameof(action));

            // Missing parameters are treated as an empty object, so the result is None instead of
            // a null reference.
            JObject json = action.Parameters ?? new JObject();

            // The checks short-circuit. For example, {"license_id":"a","app":"b","runtime":12}
            // without devices_limit returns None.
            if (TryGetString(json, "license_id", out string licenseId) &&
                TryGetString(json, "app", out var application) &&
                TryGetInteger(json, "runtime", out var runtime) &&
                TryGetInteger(json, "devices_limit", out var devicesLimit))
            {
                return new PaymentLicenseDetails(application, runtime, devicesLimit, licenseId);
            }

            return Maybe.None;
        }

        private static bool TryGetString(JObject json, string propertyName, out string value)
        {
            JToken jtokenValue;
            if (json.TryGetValue(propertyName, out jtokenValue))
            {
                // An explicit JSON null counts as present and yields a null string, so
                // {"license_id": null, ...} still produces details, while a number in place of a
                // string is rejected.
                if (jtokenValue.Type == JTokenType.String || jtokenValue.Type == JTokenType.Null)
                {
                    value = jtokenValue.Value<string>();
                    return true;
                }
            }

            value = null;
            return false;
        }

        private static bool TryGetInteger(JObject json, string propertyName, out int value)
        {
            JToken jtokenValue;
            if (json.TryGetValue(propertyName, out jtokenValue))
            {
                // Only integer tokens qualify, so "12" as a string or 12.5 as a float makes the
                // whole lookup return None.
                if (jtokenValue.Type == JTokenType.Integer)
                {
                    value = jtokenValue.Value<int>();
                    return true;
                }
            }

            value = 0;
            return false;
        }
    }
}
