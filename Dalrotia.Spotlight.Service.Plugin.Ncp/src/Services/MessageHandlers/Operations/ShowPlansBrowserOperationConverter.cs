/*
 * Turns a "purchase.browser.showplans" operation that carries json_url_filters into an
 * "open_payments_url_in_external_browser" action. The filters become query_filters and the
 * optional json_url_query_parameters become query_params. IPM identifiers are then added to
 * query_params for any keys still missing.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Operations
{
    using System;

    using Dalrotia.Oxygen.Ncp.Commands;
    using Dalrotia.Spotlight.Common.Interface.Notifications;

    using DryIocAttributes;

    using Newtonsoft.Json.Linq;

    [ExportEx(typeof(IPerformOperationMessageConverter))]
    internal sealed class ShowPlansBrowserOperationConverter : IPerformOperationMessageConverter
    {
        private readonly IQueryParametersModifier _queryParametersModifier;

        public ShowPlansBrowserOperationConverter(IQueryParametersModifier queryParametersModifier)
        {
            _queryParametersModifier = queryParametersModifier;
        }

        public bool CanConvert(PerformOperation message)
        {
            return message.OperationName == "purchase.browser.showplans" && HasUrlFilters(message);
        }

        public NotificationAction Convert(PerformOperation message)
        {
            if (!CanConvert(message))
            {
                throw new ArgumentException(nameof(message));
            }

            // Operation values are placed first, so they win over provider identifiers with the
            // same key.
            JObject parameters = GetParameters(message.Parameters);
            parameters = _queryParametersModifier.EnsureIpmIdentifiers(parameters, message);

            return new NotificationAction("open_payments_url_in_external_browser", parameters);
        }

        private static bool HasUrlFilters(PerformOperation message)
        {
            // Only checks that the parameter exists. Invalid JSON is found later, when GetJObject
            // parses it in Convert.
            return message.Parameters.HasValue("json_url_filters");
        }

        /// <summary>
        /// A missing json_url_query_parameters becomes an empty object, so the modifier always
        /// finds query_params as an object.
        /// </summary>
        private static JObject GetParameters(OperationParameter[] parameters)
        {
            return new JObject
                   {
                       new JProperty("query_filters", parameters.GetJObject("json_url_filters")),
                       new JProperty("query_params", parameters.GetJObjectOrDefault("json_url_query_parameters") ?? new JObject())
                   };
        }
    }
}
