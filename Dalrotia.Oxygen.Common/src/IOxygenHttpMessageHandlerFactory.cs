/*
 * Contract for building the HTTP message handler from configuration.
 */
using System.Net.Http;

namespace Dalrotia.Oxygen.Common
{
    public interface IOxygenHttpMessageHandlerFactory
    {
        HttpMessageHandler GetMessageHandler(IOxygenConfiguration configuration);
    }
}
