using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Oxygen.Ncp.Rest.Models;
using Dalrotia.Oxygen.Ncp.Rest.NcpRestClient;

namespace Dalrotia.Oxygen.Ncp.Rest
{
    /// <summary>
    /// Client for the messaging service, telemetry and product event endpoints.
    /// </summary>
    public interface INcpRestClient
    {
        /// <summary>
        /// Queries Messaging Service and returns the latest message manifest.
        /// </summary>
        /// <returns>MessageManifest containing the the available campaigns, messages along with their Status and access information.</returns>
        Task<(bool isNotModified, MessageManifestResponse manifest)> GetMessageManifestAsync(
            Uri uri,
            MessageProductData msgProductData,
            string[] msgMetaDataSet,
            string contentType,
            string languageSet,
            CancellationToken cancelToken);

        /// <summary>
        /// Queries Messaging Service and returns a requested message resource.
        /// </summary>
        /// <returns>A stream containing the requested resource/></returns>
        Task<(HttpStatusCode result, MemoryStream stream)> GetMessageResourceAsync(Uri uri, CancellationToken cancelToken);

        /// <summary>
        /// Queues a telemetry message given as JSON text; the bool reports whether it was queued.
        /// </summary>
        Task<bool> QueueTelemetry(string jsonMessage, CancellationToken cancelToken);

        /// <summary>
        /// Sends telemetry held in the retry cache.
        /// </summary>
        Task FlushRetryCache(CancellationToken cancelToken);

        /// <summary>
        /// Performs a server call and returns its response model.
        /// </summary>
        Task<PerformNcpServerCallResponse> PerformServerCall(PerformNcpServerCallMessage message);

        /// <summary>
        /// Sends one product event; the response carries a ProductEventResponseStatus.
        /// </summary>
        Task<ProductEventResponse> CaptureProductEvent(ProductEventRequest productEvent);
    }
}
