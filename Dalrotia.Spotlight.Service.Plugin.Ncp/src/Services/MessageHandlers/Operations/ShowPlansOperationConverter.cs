/*
 * Maps the "purchase.ui.showplans" operation to one of five notification actions chosen by its
 * "page" parameter. CanConvert accepts only pages listed in KnownPages, and Convert switches on
 * the same value. The avpro, trial and upgradevpntraffic pages get only IPM identifiers in
 * query_params. The prime and identityassistant pages also carry the optional
 * json_url_query_parameters.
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
    internal class ShowPlansOperationConverter : IPerformOperationMessageConverter
    {
        /// <summary>
        /// This list must match the cases in Convert. A page listed here but missing from the
        /// switch passes CanConvert and then throws in Convert.
        /// </summary>
        private static readonly string[] KnownPages = { "avpro", "trial", "upgradevpntraffic", "prime", "identityassistant" };
        private readonly IQueryParametersModifier _queryParametersModifier;

        public ShowPlansOperationConverter(IQueryParametersModifier queryParametersModifier)
        {
            _queryParametersModifier = queryParametersModifier;
        }

        public bool CanConvert(PerformOperation message)
        {
            return message.OperationName == "purchase.ui.showplans" && ContainsKnownPageParameter(message);
        }

        public NotificationAction Convert(PerformOperation message)
        {
            if (!CanConvert(message))
            {
                throw new ArgumentException(nameof(message));
            }

            // GetString requires exactly one match. That already holds here, because CanConvert
            // rejected a missing page and its GetStringOrDefault call throws on duplicates.
            switch (message.Parameters.GetString("page"))
            {
                case "avpro":
                    return new NotificationAction("show_plans_avpro", GetDefaultParameters(message));
                case "trial":
                    return new NotificationAction("show_trial", GetDefaultParameters(message));
                case "upgradevpntraffic":
                    // The page "upgradevpntraffic" maps to the action name "VpnUpgradeTraffic",
                    // which is not snake_case like the other names.
                    return new NotificationAction("VpnUpgradeTraffic", GetDefaultParameters(message));
                case "prime":
                    return new NotificationAction("show_plans_prime", GetPrimeParameters(message));
                case "identityassistant":
                    return new NotificationAction("activate_identityassistant", GetPrimeParameters(message));
                default:
                    throw new ArgumentException("Unsupported highlight", nameof(message));
            }
        }

        private static bool ContainsKnownPageParameter(PerformOperation message)
        {
            // The match is case-sensitive, so "Prime" is rejected.
            string page = message.Parameters.GetStringOrDefault("page");

            return !string.IsNullOrWhiteSpace(page) && KnownPages.Contains(page);
        }

        /// <summary>
        /// Query parameters sent with the operation are kept, and identifiers only fill in keys
        /// that are missing.
        /// </summary>
        private JObject GetPrimeParameters(PerformOperation message)
        {
            JObject parameters = message.Parameters.GetJObjectOrDefault("json_url_query_parameters") ?? new JObject();

            return _queryParametersModifier.EnsureIpmIdentifiers(parameters, message);
        }

        private JObject GetDefaultParameters(PerformOperation message)
        {
            return _queryParametersModifier.EnsureIpmIdentifiers(new JObject(), message);
        }
    }
}
