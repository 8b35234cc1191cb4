/*
 * Declares returning action parameters as a JObject that carries IPM identifiers for the given
 * operation.
 */
using Dalrotia.Oxygen.Ncp.Commands;
using Newtonsoft.Json.Linq;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Operations
{
    internal interface IQueryParametersModifier
    {
        JObject EnsureIpmIdentifiers(JObject actionParameters, PerformOperation operation);
    }
}
