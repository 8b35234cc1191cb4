/*
 * Sends one request asynchronously, with a cancellation token, and returns the response it gets.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Rest.Http
{
    public interface IHttpMessageInvoker
    {
        Task<IHttpResponseMessage> SendAsync(IHttpRequestMessage request, CancellationToken cancellationToken);
    }
}
