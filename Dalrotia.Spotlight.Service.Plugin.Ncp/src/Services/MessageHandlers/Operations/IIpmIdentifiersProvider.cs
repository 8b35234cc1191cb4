/*
 * Declares producing a read-only map of string identifiers from an NCP message id and its display
 * context.
 */
using System.Collections.Generic;
using Dalrotia.Oxygen.Ncp;
using Dalrotia.Spotlight.Common.Interface.Ncp;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Operations
{
    internal interface IIpmIdentifiersProvider
    {
        IReadOnlyDictionary<string, string> GetIdentifiers(MessageId ncpMessageId, DisplayContext displayContext);
    }
}
