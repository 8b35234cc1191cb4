/*
 * Posts objects as UTF-8 JSON through an injected HttpClient and logs the request body and the
 * response status. The response is returned as is, and transport errors or cancellation propagate
 * to the caller.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Core.Telemetry.Burger
{
    [ExportEx(typeof(IHttpClient))]
    internal class HttpClientWrapper : IHttpClient
    {
        private readonly HttpClient _httpClient;
        private readonly ILogger _logger = LoggerFactory.GetLogger<HttpClientWrapper>();

        public HttpClientWrapper(HttpClient httpClient)
        {
            _httpClient = httpClient;
            // Replaces any existing User-Agent values with a single token naming the product and
            // its version.
            _httpClient.DefaultRequestHeaders.UserAgent.Clear();
            _httpClient.DefaultRequestHeaders.UserAgent.Add(
                new System.Net.Http.Headers.ProductInfoHeaderValue("DalrotiaWindows", ProductDefinitions.Version));
        }

        public async Task<HttpResponseMessage> PostAsync<T>(Uri url, T data, CancellationToken token = default(CancellationToken))
        {
            var jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(data);
            // The full JSON body is logged at debug level before sending.
            _logger.Debug("POST {Url} with json data\n{JsonData}", url.AbsoluteUri, jsonString);

            var httpResponse = await _httpClient.PostAsync(
                url,
                new StringContent(jsonString, System.Text.Encoding.UTF8, "application/json"),
                token);

            // The log level depends on the status code, but the response is returned whatever its
            // status.
            _logger.Write(
                GetLogLevel(httpResponse),
                "Response for POST {Url}: {StatusCode}",
                url.AbsoluteUri,
                httpResponse.StatusCode);
            return httpResponse;
        }

        /// <summary>
        /// Maps status to log level: below 400 stays Debug, 400–499 becomes Error, and 500 and
        /// above becomes Warning. For example, 404 logs an Error and 503 a Warning.
        /// </summary>
        private static Serilog.Events.LogEventLevel GetLogLevel(HttpResponseMessage response)
        {
            var logLevel = Serilog.Events.LogEventLevel.Debug;
            var statusCode = (int) response.StatusCode;
            if (statusCode >= 400 && statusCode < 500)
            {
                logLevel = Serilog.Events.LogEventLevel.Error;
            }
            else if (statusCode >= 500)
            {
                logLevel = Serilog.Events.LogEventLevel.Warning;
            }

            return logLevel;
        }
    }
}
