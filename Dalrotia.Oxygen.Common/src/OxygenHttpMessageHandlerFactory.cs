/*
 * Builds the HTTP pipeline used for outgoing calls: a cookie-less HttpClientHandler wrapped in a
 * retrying DelegatingHandler. Each request runs through a Polly policy that retries transport
 * exceptions, 5xx responses and 408 responses up to three times with growing waits. One Polly
 * context per request supplies the correlation id, so every verbose log line for that request and
 * its retries shares it. The logger is read from the configuration on each use, so replacing it
 * later affects handlers already built.
 */
using DryIocAttributes;
using Polly;
using Polly.Retry;
using Serilog;
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Dalrotia.Oxygen.Common
{
    [ExportEx(typeof(IOxygenHttpMessageHandlerFactory))]
    public class OxygenHttpMessageHandlerFactory : IOxygenHttpMessageHandlerFactory
    {
        public HttpMessageHandler GetMessageHandler(IOxygenConfiguration configuration)
        {
            // A new handler pair is built on every call.
            return new HttpRetryMessageHandler(
                configuration,
                new HttpClientHandler { UseCookies = false });
        }

        class HttpRetryMessageHandler : DelegatingHandler
        {
            private readonly IOxygenConfiguration _configuration;
            private readonly AsyncRetryPolicy<HttpResponseMessage> _retryPolicy;
            private ILogger Logger => _configuration.Logger;

            public HttpRetryMessageHandler(IOxygenConfiguration configuration, HttpMessageHandler handler) : base(handler)
            {
                _configuration = configuration;
                // Retries on HttpRequestException, any status of 500 or above, and 408. Once the
                // retries are used up, a last retryable response is returned to the caller rather
                // than thrown.
                _retryPolicy = Policy
                    .Handle<HttpRequestException>()
                    .OrResult<HttpResponseMessage>(response =>
                        (int)response.StatusCode >= 500 || response.StatusCode == HttpStatusCode.RequestTimeout)
                    .WaitAndRetryAsync(
                        3,
                        i => TimeSpan.FromMilliseconds(Math.Pow(i * 20, 2)),
                        (outcome, waitDuration, tryCount, context) =>
                        {
                            // Runs before each retry. Without an exception, the outcome is a
                            // response with a retryable status.
                            if (outcome.Exception != null)
                            {
                                Logger.Verbose(outcome.Exception, "{Client} {CorrelationId} failed on try count {TryCount}", "OxygenHttpClient", context.CorrelationId, tryCount);
                            }
                            else
                            {
                                Logger.Verbose("{Client} {CorrelationId} succeeded on try count {TryCount}", "OxygenHttpClient", context.CorrelationId, tryCount);
                            }
                        });
            }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // Created per request so the correlation id groups the first try and its retries
                // in the logs.
                var context = new Polly.Context();
                Logger.Verbose("{Client} {CorrelationId} Request {RequestUri}...", "OxygenHttpClient", context.CorrelationId, request.RequestUri);
                try
                {
                    // The same request object is sent again on each retry.
                    var result = await _retryPolicy.ExecuteAsync(_ => base.SendAsync(request, cancellationToken), context);
                    Logger.Verbose("{Client} {CorrelationId} Response Status Code {StatusCode}", "OxygenHttpClient", context.CorrelationId, result.StatusCode);
                    return result;
                }
                catch (Exception ex)
                {
                    Logger.Verbose(ex, "{Client} {CorrelationId} failed", "OxygenHttpClient", context.CorrelationId);
                    // Rethrown after logging, so callers still see the final exception.
                    throw;
                }
            }
        }
    }
}
