/*
 * Handles one text request asynchronously and produces a text reply for it.
 */
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.NamedPipes.ExternalCommunication
{
    public interface IExternalNamedPipeRequestHandler
    {
        Task<string> HandleRequestAsync(string request);
    }
}
