/*
 * Exposes the library's NamedPipeAuthTokenExtractor, unchanged, as this assembly's exported
 * INamedPipeAuthTokenExtractor.
 */
using Dalrotia.Acp.Endpoints.NamedPipe;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.NamedPipes
{
    [ExportEx(typeof(INamedPipeAuthTokenExtractor))]
    public class NamedPipeAuthTokenExtractor : Dalrotia.Acp.Endpoints.NamedPipe.NamedPipeAuthTokenExtractor
    {
    }
}
