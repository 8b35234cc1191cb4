/*
 * Turns a "purchase.ui.renewlicense" operation into a "renew_license" action. The message is
 * accepted only when the name matches and all five required parameters exist as string parameters.
 * Their values are then copied, some under new names, into the action parameters, and IPM
 * identifiers are added to query_params. Convert throws ArgumentException for any message that
 * CanConvert rejects.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Operations
{
    using System;
    using System.Linq;

    using Dalrotia.Oxygen.Ncp.Commands;
    using Dalrotia.Spotlight.Common.Interface.Notifications;

    using DryIocAttributes;

    using Newtonsoft.Json.Linq;

    [ExportEx(typeof(IPerformOperationMessageConverter))]
    internal sealed class RenewLicenseOperationConverter : IPerformOperationMessageConverter
    {
        /// <summary>
        /// Only presence is checked against this list. The values are parsed in GetParameters, and
        /// malformed JSON or numbers throw there.
        /// </summary>
        private static readonly string[] RequiredParameters =
            new[]
            {
                "license_id",
                "app",
                "runtime",
                "no_devices",
                "json_url_filters"
            };

        private readonly IQueryParametersModifier _queryParametersModifier;

        public RenewLicenseOperationConverter(IQueryParametersModifier queryParametersModifier)
        {
            _queryParametersModifier = queryParametersModifier;
        }

        public bool CanConvert(PerformOperation message)
        {
            return message.OperationName == "purchase.ui.renewlicense"
                   && HasRequiredParameters(message);
        }

        public NotificationAction Convert(PerformOperation message)
        {
            return CanConvert(message)
                       ? CreateRenewLicenseAction(message)
                       : throw new ArgumentException(nameof(message));
        }

        private static bool HasRequiredParameters(PerformOperation message)
        {
            return RequiredParameters.All(parameter => message.Parameters.HasValue(parameter));
        }

        private NotificationAction CreateRenewLicenseAction(PerformOperation message)
        {
            // The parameters are built before identifiers are merged. Keys sent in
            // json_url_query_parameters therefore take precedence over provider identifiers with
            // the same key.
            JObject actionParameters = _queryParametersModifier.EnsureIpmIdentifiers(GetParameters(message.Parameters), message);
            return new NotificationAction("renew_license", actionParameters);
        }

        /// <summary>
        /// Renames json_url_filters to query_filters and no_devices to devices_limit, and stores
        /// runtime and devices_limit as integers, so runtime "12" becomes 12. A missing
        /// json_url_query_parameters gives an empty query_params object. Any duplicated parameter
        /// name throws from Single.
        /// </summary>
        private static JObject GetParameters(OperationParameter[] parameters)
        {
            return new JObject
                       {
                            new JProperty("query_filters", parameters.GetJObject("json_url_filters")),
                            new JProperty(
                                "query_params",
                                parameters.GetJObjectOrDefault("json_url_query_parameters") ?? new JObject()),
                            new JProperty("license_id", parameters.GetString("license_id")),
                            new JProperty("app", parameters.GetString("app")),
                            new JProperty("runtime", parameters.GetInt("runtime")),
                            new JProperty("devices_limit", parameters.GetInt("no_devices"))
                       };
        }
    }
}
