using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Dalrotia.Oxygen.Common
{
    /// <summary>
    /// The HTTP client the Oxygen services share; requests go through the retry handler and carry
    /// the user agent.
    /// </summary>
    public interface IOxygenHttpClient : IDisposable
    {
        TimeSpan Timeout { get; set; }

        /// <summary>
        /// Connection: close for every request sent after it is set.
        /// </summary>
        bool? ConnectionClose { get; set; }

        Task<HttpResponseMessage> PostAsync(string requestUri, HttpContent content, CancellationToken cancellationToken);

        Task<HttpResponseMessage> PostAsync(Uri requestUri, HttpContent content);

        Task<HttpResponseMessage> SendAsync(HttpRequestMessage request);

        Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken);

        void CancelPendingRequests();
    }
}
