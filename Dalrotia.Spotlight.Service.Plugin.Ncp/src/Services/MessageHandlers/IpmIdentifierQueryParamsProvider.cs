/*
 * Turns the identifiers for one message and display context into URL query parameters. The message
 * id and context are fixed at construction, so each call to GetQueryParameters reads identifiers
 * for that same pair.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers
{
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;

    using Dalrotia.Oxygen.Ncp;
    using Dalrotia.Spotlight.Common.Interface.Ncp;
    using Dalrotia.Spotlight.Common.Utils.Networking.Url;
    using Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Operations;

    using DryIocAttributes;

    [UsedImplicitly]
    [ExportEx(typeof(IIpmIdentifierQueryParamsProvider))]
    internal sealed class IpmIdentifierQueryParamsProvider : IIpmIdentifierQueryParamsProvider
    {
        private readonly IIpmIdentifiersProvider _identifiersProvider;
        private readonly MessageId _messageId;
        private readonly DisplayContext _displayContext;

        public IpmIdentifierQueryParamsProvider(
            IIpmIdentifiersProvider identifiersProvider,
            MessageId messageId,
            DisplayContext displayContext)
        {
            this._identifiersProvider = identifiersProvider;
            this._messageId = messageId;
            this._displayContext = displayContext;
        }

        public IReadOnlyQueryParameterCollection GetQueryParameters()
        {
            // Each key/value pair becomes a (Key, Value) tuple. They are materialised into an
            // array in the order the provider returns them.
            var queryParams = this._identifiersProvider.GetIdentifiers(this._messageId, this._displayContext)
                .Select(x => (x.Key, x.Value))
                .ToArray();

            // An empty identifier set gives an empty array to Create.
            return QueryParameterCollection.Create(queryParams);
        }
    }
}
