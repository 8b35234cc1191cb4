/*
 * Adds IPM identifiers for an operation into the "query_params" object of a notification action's
 * parameters. The provider looks up the identifiers by the operation's NCP message id and display
 * context. The parameters object is changed in place and returned, and values already present are
 * kept.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Operations
{
    using System.Linq;

    using Dalrotia.Common.Guards;
    using Dalrotia.Oxygen.Ncp.Commands;
    using Dalrotia.Spotlight.Common.Interface.Extensions;
    using Dalrotia.Spotlight.Common.Interface.Ncp;

    using DryIocAttributes;

    using Newtonsoft.Json.Linq;

    [ExportEx(typeof(IQueryParametersModifier))]
    internal class QueryParametersModifier : IQueryParametersModifier
    {
        private const string QueryParamsPropertyName = "query_params";
        private readonly IIpmIdentifiersProvider _ipmIdentifiersProvider;

        public QueryParametersModifier(IIpmIdentifiersProvider ipmIdentifiersProvider)
        {
            _ipmIdentifiersProvider = ipmIdentifiersProvider;
        }

        public JObject EnsureIpmIdentifiers(JObject actionParameters, PerformOperation operation)
        {
            Guard.NotNull(actionParameters, nameof(actionParameters));
            Guard.NotNull(operation, nameof(operation));

            var ipmIdentifiers = _ipmIdentifiersProvider.GetIdentifiers(MessageId.Create(operation.NcpMessageId), operation.DisplayContext);
            // With no identifiers the parameters are returned untouched, so no empty query_params
            // property is added.
            if (!ipmIdentifiers.Any())
            {
                return actionParameters;
            }

            JObject queryParams = GetOrAddQueryParametersProperty(actionParameters);
            // SelectToken treats each key as a JSON path. An identifier is added only where no
            // token exists yet, so a value already sent with the operation wins over the
            // provider's.
            ipmIdentifiers.Where(pair => queryParams.SelectToken(pair.Key) == null)
                .ForEach(pair => queryParams.Add(pair.Key, pair.Value));

            return actionParameters;
        }

        private static JObject GetOrAddQueryParametersProperty(JObject actionParameters)
        {
            // An existing query_params must be a JSON object. Any other token type makes the cast
            // throw InvalidCastException.
            if (actionParameters.TryGetValue(QueryParamsPropertyName, out JToken queryParamsToken))
            {
                return (JObject)queryParamsToken;
            }

            queryParamsToken = new JObject();
            actionParameters.Add(QueryParamsPropertyName, queryParamsToken);
            return (JObject)queryParamsToken;
        }
    }
}
