/*
 * An HTTP client for the NCP service, built over an injected IOxygenHttpClient, that fetches
 * message manifests and message resources, forwards described server calls, posts capture product
 * events and sends telemetry through a stored retry queue. Telemetry is stored before it is sent:
 * QueueTelemetry saves the message through INcpStorage.TelemetryRecord, then ProcessQueuedMessage
 * dequeues it with removal and posts it with SendTelemetry. On a failure or exception it saves the
 * message back with a raised RetryCount until the configured maximum is passed. FlushRetryCache
 * replays every ID still in the store along the same path. Manifest lookups build one URI per
 * metadata string through the nested GetMessageManifestUriBuilder and merge all results into one
 * response.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Common.Guards;
using Dalrotia.Oxygen.Common;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Oxygen.Ncp.Db;
using Dalrotia.Oxygen.Ncp.Rest.Models;
using DryIocAttributes;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;

namespace Dalrotia.Oxygen.Ncp.Rest.NcpRestClient
{
    /// <summary>
    /// Exported to DryIoc as an INcpRestClient, appended as an unkeyed registration next to any
    /// other exports of that interface.
    /// </summary>
    [ExportEx(typeof(INcpRestClient), IfAlreadyExported.AppendNotKeyed), PublicAPI]
    public class NcpRestClient : INcpRestClient
    {
        private readonly IOxygenHttpClient _httpClient;
        private readonly IOxygenConfiguration _config;
        private readonly INcpStorage _ncpStorage;


        /// <summary>
        /// Read once at construction. A message whose RetryCount grows past this value is no longer
        /// saved back to the store.
        /// </summary>
        private readonly int _maxTelemetryRetryCount;

        /// <summary>
        /// Resolved through _config on every use, so logging always goes to whatever logger the
        /// configuration exposes at that moment.
        /// </summary>
        private ILogger Logger => _config.Logger;

        public NcpRestClient(
            IOxygenConfiguration oxygenConfig,
            IOxygenHttpClient client,
            INcpStorage ncpStorage)
        {
            _config = oxygenConfig;
            _httpClient = client;
            _ncpStorage = ncpStorage;
            _maxTelemetryRetryCount = oxygenConfig.MaxTelemetryRetryCount;
        }

        /// <summary>
        /// Sends one GET per entry in msgMetaDataSet, each with the same product data, content type
        /// and language. The manifest lists of all OK responses are merged into one result. The
        /// bool is false if any request returned a non-OK status or no response, but the merged
        /// list still holds every success. With an empty set no request is made and the method
        /// returns true with an empty list.
        /// </summary>
        public async Task<(bool, MessageManifestResponse)> GetMessageManifestAsync(
            Uri uri,
            MessageProductData msgProductData,
            string[] msgMetaDataSet,
            string contentType,
            string languageSet,
            CancellationToken cancelToken)
        {
            var allSucceeded = true;

            var response = new MessageManifestResponse { MessageManifestList = new List<MessageManifestDetails>() };

            Logger.Debug("Processing {MessageParameterCount} message metadata requests",
                msgMetaDataSet.Length);

            foreach (var msgMetaData in msgMetaDataSet)
            {
                // A fresh builder is created for each entry, so requests differ only in their
                // metadata part.
                var uriBuilder = new GetMessageManifestUriBuilder(uri);

                var requestUri = uriBuilder.WithProductData(msgProductData)
                    .WithMetaData(msgMetaData)
                    .WithContentType(contentType)
                    .WithLanguage(languageSet)
                    .Build();

                Logger.Debug("Message Manifest Uri Query: {Query}", uri.Query);

                using (var httpRequest = new HttpRequestMessage(HttpMethod.Get, requestUri))
                {
                    httpRequest.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    using (var httpResponse = await _httpClient.SendAsync(httpRequest, cancelToken))
                    {
                        // Only 200 counts as success here; any other status, including other 2xx
                        // codes, takes the failure path below.
                        if (httpResponse?.StatusCode == HttpStatusCode.OK)
                        {
                            string jsonContent = await httpResponse.Content.ReadAsStringAsync();

                            Logger.Verbose("jsonContent: {Content}", jsonContent);

                            var deserializedResponse = JsonConvert.DeserializeObject<MessageManifestResponse>(jsonContent);

                            // This is overwritten on every success, so the final RequestStatus is
                            // the one from the last successful request.
                            response.RequestStatus = deserializedResponse.RequestStatus;

                            foreach (var manifest in deserializedResponse.MessageManifestList)
                            {
                                response.MessageManifestList.Add(manifest);
                            }
                            // Skips the failure logging and the allSucceeded reset that follow for
                            // this entry.
                            continue;
                        }

                        Logger.Error("Query failed. ResponseCode: {ResponseCodeOrNull}.",
                            httpResponse?.StatusCode.ToString() ?? "null");

                        allSucceeded = false;
                    }
                }
            }

            return (allSucceeded, response);
        }

        /// <summary>
        /// Copies the whole response body into a new MemoryStream and returns it with the status
        /// code, whatever that code is. The caller owns and must dispose the stream. After the copy
        /// the stream's position is at its end, so it must be rewound before it is read.
        /// </summary>
        public async Task<(HttpStatusCode, MemoryStream)> GetMessageResourceAsync(Uri uri, CancellationToken cancelToken)
        {
            using (var httpRequest = new HttpRequestMessage(HttpMethod.Get, uri))
            {
                httpRequest.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/octet"));

                using (var httpResponse = await _httpClient.SendAsync(httpRequest, cancelToken))
                {
                    var msgResource = new MemoryStream();
                    await httpResponse.Content.CopyToAsync(msgResource);
                    return (httpResponse.StatusCode, msgResource);
                }
            }
        }

        /// <summary>
        /// Stores the message first and only then tries to send it, so a failed send leaves the
        /// message saved for a later retry or for FlushRetryCache. Returns false when the save
        /// yields an empty ID; otherwise it returns the result of ProcessQueuedMessage. An
        /// exception from the save propagates to the caller.
        /// </summary>
        public async Task<bool> QueueTelemetry(string jsonMessage, CancellationToken cancelToken)
        {
            Guard.NotNullOrEmpty(jsonMessage, nameof(jsonMessage));

            var message = TelemetryMessage.FromString(jsonMessage);

            var messageId = await EnqueueMessage(message);

            if (string.IsNullOrEmpty(messageId))
            {
                Logger.Error("EnqueueMessage failed.  MessageID: {MessageID}.", message.MessageId);
                return false;
            }

            return await ProcessQueuedMessage(messageId, cancelToken);
        }

        /// <summary>
        /// Replays every stored ID in turn. An exception on one ID is logged and the loop moves on,
        /// so one bad record does not stop the rest. Each ID is dequeued with removal inside
        /// ProcessQueuedMessage and saved again only if its send fails within the retry limit.
        /// </summary>
        public async Task FlushRetryCache(CancellationToken cancelToken)
        {
            List<string> messageIds = _ncpStorage.TelemetryRecord.GetAllIds();

            foreach (string messageId in messageIds)
            {
                try
                {
                    await ProcessQueuedMessage(messageId, cancelToken);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Failed to resend NCP telemetry for message ID: {MessageID}", messageId);
                }
            }
        }

        /// <summary>
        /// Forwards a described call to the configured NCP domain, taking the path and query from
        /// the message and the verb from ParseMethod. Headers are copied without validation, a JSON
        /// Accept header is added, and a UTF-8 JSON body is attached only when Body is non-empty. A
        /// non-success status returns just the code; a success returns the code and the body text.
        /// Any exception, including an unsupported method, is logged and rethrown.
        /// </summary>
        public async Task<PerformNcpServerCallResponse> PerformServerCall(PerformNcpServerCallMessage message)
        {
            try
            {
                // UriBuilder keeps the scheme, host and port of NcpDomain and replaces its path
                // and query with the ones from the message.
                var uriBuilder = new UriBuilder(_config.NcpDomain)
                                 {
                                     Path = message.Path,
                                     Query = message.Query
                                 };

                var requestMethod = ParseMethod(message.Method);

                using (var httpRequest = new HttpRequestMessage(requestMethod, uriBuilder.Uri))
                {
                    // A null Headers collection is treated as empty, so no custom headers are
                    // added.
                    foreach (var header in message.Headers ?? Enumerable.Empty<HttpHeaderItem>())
                    {
                        httpRequest.Headers.TryAddWithoutValidation(header.Name, header.Value);
                    }

                    httpRequest.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    if (!string.IsNullOrEmpty(message.Body))
                    {
                        httpRequest.Content = new StringContent(message.Body, Encoding.UTF8, "application/json");
                    }

                    Logger.Debug("Request {Method} {Uri}", httpRequest.Method, httpRequest.RequestUri);

                    var httpResponse = await _httpClient.SendAsync(httpRequest);

                    if (!httpResponse.IsSuccessStatusCode)
                    {
                        Logger.Warning("PerformServerCall failed : {Response}", httpResponse);
                        return new PerformNcpServerCallResponse
                               {
                                   HttpStatusCode = (int)httpResponse.StatusCode
                               };
                    }

                    var responseString = await httpResponse.Content.ReadAsStringAsync();

                    Logger.Debug("Request {Message} succeeded {Response}", message, responseString);

                    return new PerformNcpServerCallResponse
                           {
                               HttpStatusCode = (int)httpResponse.StatusCode,
                               ResponseBody = responseString
                           };
                }
            }
            catch (Exception e)
            {
                Logger.Warning(e, "PerformNCPServerCall Failed");
                throw;
            }
        }

        /// <summary>
        /// Posts the event with the current bearer token and maps the reply through
        /// ParseCaptureProductEventResponse. An exception from building, sending or parsing the
        /// request is logged and rethrown.
        /// </summary>
        public async Task<ProductEventResponse> CaptureProductEvent(ProductEventRequest productEvent)
        {
            try
            {
                var request = CreateCaptureProductEventMessage(productEvent);
                Logger.Debug("Sending CPE: {Request} {Data}", request.RequestUri, productEvent);
                var httpResponse = await _httpClient.SendAsync(request);
                return await ParseCaptureProductEventResponse(httpResponse);
            }
            catch (Exception e)
            {
                Logger.Warning(e, "Capture Product Event failed");
                throw;
            }
        }

        /// <summary>
        /// Dequeues the message with removal before sending it. The finally block saves it back
        /// with RetryCount raised by one when the send fails or throws. Example: with a maximum of
        /// 3, a message that fails at RetryCount 3 is raised to 4, which exceeds the limit, so it
        /// is not saved back and stays out of the store.
        /// </summary>
        internal async Task<bool> ProcessQueuedMessage(string messageId, CancellationToken cancelToken)
        {
            Guard.NotNullOrEmpty(messageId, nameof(messageId));

            TelemetryMessage message = await DequeueMessage(messageId, true);

            // A missing record ends the attempt here, without a send and without any retry
            // bookkeeping.
            if (message == null)
            {
                Logger.Error("Telemetry not found in data store. MessageID: [{MessageID}]", messageId);
                return false;
            }

            // Set on both failure paths so the finally block knows to save the message again. A
            // successful send leaves it false, so the message is not stored again.
            bool retry = false;

            try
            {
                (var isOk, var response) = await SendTelemetry(message, cancelToken);

                if (!isOk)
                {
                    Logger.Error("Failed to send telemetry. MessageID: [{MessageID}] ResponseCode: [{HttpResponse}]", messageId, response);
                    retry = true;
                    return false;
                }

                Logger.Information("Successfully sent telemetry. MessageID: [{MessageID}]", messageId);
                return true;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Encountered exception while trying to send telemetry. MessageID: [{MessageID}]", messageId);
                retry = true;
                return false;
            }
            finally
            {
                if (retry)
                {
                    message.RetryCount++;

                    // The check uses greater-than, so a RetryCount equal to the maximum is still
                    // re-enqueued. A message starting at RetryCount 0 therefore gets up to max+1
                    // send attempts through this method. If the save itself throws, that exception
                    // leaves the finally block in place of the false result.
                    if (message.RetryCount > _maxTelemetryRetryCount)
                    {
                        Logger.Error("Telemetry max retry limit reached. MessageID: [{MessageId}]", messageId);
                    }
                    else if (string.IsNullOrEmpty(await EnqueueMessage(message)))
                    {
                        Logger.Error("Failed to (re)enqueue telemetry after send attempt failed. MessageID: [{MessageID}]", messageId);
                    }
                    else
                    {
                        Logger.Information("Successfully (re)enqueued telemetry after send attempt failed. MessageID: [{MessageID}]", messageId);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the target URI from the stored domain, resource path and query, and copies the
        /// stored headers without validation. The payload is posted as UTF-8 JSON, or as an empty
        /// string when there is no payload. Returns (false, 0) when the HTTP client yields no
        /// response; otherwise it returns IsSuccessStatusCode together with the status code.
        /// </summary>
        internal async Task<(bool success, HttpStatusCode httpStatus)> SendTelemetry(TelemetryMessage message, CancellationToken cancelToken)
        {
            Guard.NotNull(message, nameof(message));

            // Build uri: need to re-assemble.
            var uriBuilder = new UriBuilder(new Uri(message.NcpTelemetryDomain, UriKind.Absolute))
                             { Path = message.Resource, Query = message.Query };

            using (var httpRequest = new HttpRequestMessage(HttpMethod.Post, uriBuilder.Uri))
            {
                var requestHeaders = httpRequest.Headers;

                foreach (var header in message.Headers)
                {
                    requestHeaders.TryAddWithoutValidation(header.Name, header.Value);
                }

                requestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                // A body is always attached, even when Payload is null or empty, so the POST
                // always carries a JSON content type.
                var contentString = string.Empty;

                if (!string.IsNullOrEmpty(message.Payload))
                {
                    contentString = message.Payload;
                }

                using (var content = new StringContent(contentString, Encoding.UTF8, "application/json"))
                {
                    httpRequest.Content = content;

                    Logger.Verbose("SendTelemetry. message content Length: {ContentLength}.", contentString.Length);

                    using (var httpResponse = await _httpClient.SendAsync(httpRequest, cancelToken))
                    {
                        if (httpResponse == null)
                        {
                            Logger.Error("HTTP Response is null");
                            return (false, default(HttpStatusCode));
                        }

                        Logger.Verbose("SendTelemetry. HTTP Response: {HttpResponse}.", httpResponse.StatusCode);

                        var success = httpResponse.IsSuccessStatusCode;

                        return (success, httpResponse.StatusCode);
                    }
                }
            }
        }

        /// <summary>
        /// Saves the message on a thread-pool task and returns the message's own MessageId. A null
        /// TelemetryRecord skips the save but still returns the ID. A save exception is logged and
        /// rethrown, so callers see a faulted task rather than an empty ID.
        /// </summary>
        internal Task<string> EnqueueMessage(TelemetryMessage message)
        {
            Guard.NotNull(message, nameof(message));

            return Task.Run(() =>
            {
                try
                {
                    _ncpStorage.TelemetryRecord?.Save(message);
                    return message.MessageId;
                }
                catch (Exception e)
                {
                    Logger.Error("Exception saving message. ErrorText: {ExceptionMessage}", e.Message);
                    throw;
                }
            });
        }

        /// <summary>
        /// Runs the store's Exists check on a thread-pool task and logs and rethrows any exception
        /// it raises.
        /// </summary>
        internal Task<bool> HasMessage(string messageId)
        {
            Guard.NotNull(messageId, nameof(messageId));

            return Task.Run(() =>
            {
                try
                {
                    return _ncpStorage.TelemetryRecord.Exists(messageId);
                }
                catch (Exception e)
                {
                    Logger.Error("Exception checking for message existence. ErrorText: {ExceptionMessage}", e.Message);
                    throw;
                }
            });
        }

        /// <summary>
        /// Reads the stored message and, when removeAfterRead is true, asks the store to remove it
        /// after the read; both steps run in one thread-pool task. With a null TelemetryRecord it
        /// returns null, which ProcessQueuedMessage treats as not found.
        /// </summary>
        internal Task<TelemetryMessage> DequeueMessage(string messageId, bool removeAfterRead)
        {
            Guard.NotNull(messageId, nameof(messageId));

            return Task.Run(() =>
            {
                try
                {
                    TelemetryMessage messageFromStore = _ncpStorage.TelemetryRecord?.Get(messageId);

                    if (removeAfterRead)
                    {
                        _ncpStorage.TelemetryRecord?.Remove(messageId);
                    }

                    return messageFromStore;
                }
                catch (Exception e)
                {
                    Logger.Error("Exception in retrieving Message from data store. ErrorText: {ExceptionMessage}", e.Message);
                    throw;
                }
            });
        }

        /// <summary>
        /// Matches the four supported verbs without regard to case. Any other verb, such as
        /// 'PATCH', is logged and raises ArgumentException. A null method throws on ToLower before
        /// the switch is reached.
        /// </summary>
        private HttpMethod ParseMethod(string method)
        {
            switch (method.ToLower())
            {
                case "get": return HttpMethod.Get;
                case "put": return HttpMethod.Put;
                case "delete": return HttpMethod.Delete;
                case "post": return HttpMethod.Post;
                default:
                    Logger.Error("Unsupported method type {Method}", method);
                    throw new ArgumentException($"Method {method} invalid", nameof(method));
            }
        }

        /// <summary>
        /// The target URI comes from configuration, with a built-in default server when none is
        /// set. The bearer token is read from _config at the moment the request is built, and the
        /// body is the event's ToJson output.
        /// </summary>
        private HttpRequestMessage CreateCaptureProductEventMessage(ProductEventRequest productEvent)
        {
            var uri = _config.GetConfig(OxygenConfigNames.CaptureProductEventUri, OxygenConfigDefaults.CpeServer);

            return new HttpRequestMessage(HttpMethod.Post, uri)
                   { Headers = {
                        Authorization = new AuthenticationHeaderValue("Bearer", _config.AccessToken),
                        Accept = {new MediaTypeWithQualityHeaderValue("application/json")}
                   }, Content = new StringContent(productEvent.ToJson(), Encoding.UTF8, "application/json")};
        }

        /// <summary>
        /// Parses a non-empty body into a ProductEventResponse and stamps it with the HTTP status.
        /// An empty or absent body, or invalid JSON on a 503, yields a fallback response with
        /// status UnknownException. Invalid JSON on any other status is not caught here and reaches
        /// CaptureProductEvent, which logs and rethrows it.
        /// </summary>
        private async Task<ProductEventResponse> ParseCaptureProductEventResponse(HttpResponseMessage httpResponse)
        {
            var responseContent = string.Empty;
            if (httpResponse.Content != null)
            {
                responseContent = await httpResponse.Content.ReadAsStringAsync();
            }

            Logger.Debug("CPE Result: {Response} {Content}", httpResponse, responseContent);

            if (!string.IsNullOrEmpty(responseContent))
            {
                try
                {
                    var result = JsonConvert.DeserializeObject<ProductEventResponse>(responseContent);
                    result.StatusCode = httpResponse.StatusCode;
                    return result;
                }
                catch (JsonException e) when (httpResponse.StatusCode == HttpStatusCode.ServiceUnavailable)
                {
                    Logger.Warning(e, "CPE response is not valid JSON");
                }
            }

            return new ProductEventResponse
                   {
                       StatusCode = httpResponse.StatusCode,
                       RequestStatus = new ProductEventResponseData
                                       {
                                           Status = ProductEventResponseStatus.UnknownException,
                                       }
                   };
        }

        /// <summary>
        /// Collects four query parts and emits them as f, m, ct and l, in that order. The values
        /// are concatenated exactly as given, with no encoding step in this class.
        /// </summary>
        private sealed class GetMessageManifestUriBuilder
        {
            private readonly Uri _baseUri;

            private string _messageProductData;

            private string _metaData;

            private string _contentType;

            private string _language;

            public GetMessageManifestUriBuilder(Uri baseUri)
            {
                _baseUri = baseUri;
            }

            public GetMessageManifestUriBuilder WithProductData(MessageProductData messageProductData)
            {
                // Reads ProductData at once, so later changes to the product data object do not
                // affect this builder. A null argument throws here.
                _messageProductData = messageProductData.ProductData;
                return this;
            }

            public GetMessageManifestUriBuilder WithMetaData(string metaData)
            {
                _metaData = metaData;
                return this;
            }

            public GetMessageManifestUriBuilder WithContentType(string contentType)
            {
                _contentType = contentType;
                return this;
            }

            public GetMessageManifestUriBuilder WithLanguage(string language)
            {
                _language = language;
                return this;
            }

            [NotNull]
            public Uri Build()
            {
                // A part that was never set still appears, with an empty value; for example 'l='
                // when no language was given. Example: product 'psn=P1', metadata 'mtsid=a1', type
                // 'json' and language 'en' give 'f=psn=P1&m=mtsid=a1&ct=json&l=en'.
                string query = string.Join("&", new List<string>
                                                {
                                                    "f=" + _messageProductData,
                                                    "m=" + _metaData,
                                                    "ct=" + _contentType,
                                                    "l=" + _language
                                                });

                // Setting Query replaces any query string already present on _baseUri, while its
                // scheme, host and path are kept.
                var uriBuilder = new UriBuilder(_baseUri)
                                 {
                                     Query = query
                                 };

                return uriBuilder.Uri;
            }
        }
    }
}
