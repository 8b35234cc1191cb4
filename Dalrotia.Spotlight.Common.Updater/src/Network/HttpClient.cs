/*
 * Wraps WebClient and HttpWebRequest for two network needs: downloading a file to disk, and
 * posting a JSON body to get a JSON reply. PostAsJson serializes the request with Newtonsoft.Json,
 * hands the raw exchange to PostAsJsonInternal and deserializes the text it returns. Both post
 * methods log and swallow exceptions, so their callers see null rather than an error.
 */
using System;
using System.IO;
using System.Net;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Newtonsoft.Json;
using Serilog;

namespace Dalrotia.Spotlight.Common.Updater.Network
{
    [ExportEx(typeof(IHttpClient))]
    internal class HttpClient : IHttpClient
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<HttpClient>();

        /// <summary>
        /// Virtual, so a subclass can replace the transfer. Unlike the post path, exceptions from
        /// WebClient propagate to the caller, and UpdateDownloader counts each one as a failed
        /// attempt.
        /// </summary>
        public virtual void DownloadFile(Uri address, string fileName)
        {
            using (var client = new WebClient())
                client.DownloadFile(address, fileName);
        }

        public TResponseBody PostAsJson<TRequestBody, TResponseBody>(Uri address,
                                                                     TRequestBody requestBody)
                                                                     where TRequestBody : class
                                                                     where TResponseBody : class
        {
            // Any failure in serialization, transport or deserialization is logged and becomes a
            // null return.
            try
            {
                var jsonToPost = JsonConvert.SerializeObject(requestBody);

                _logger.Debug("Request [{JsonToPost}]", jsonToPost);

                string jsonResponse = PostAsJsonInternal(address, jsonToPost);

                _logger.Debug("Response [{JsonResponse}]", jsonResponse);

                return JsonConvert.DeserializeObject<TResponseBody>(jsonResponse);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Failed to perform the post request");
                return null;
            }
        }

        /// <summary>
        /// Returns the whole response body as text, or null when the request or response fails. A
        /// response with no stream reads as an empty string through Stream.Null.
        /// </summary>
        internal virtual string PostAsJsonInternal(Uri address,
                                                   string requestBody)
        {
            try
            {
                _logger.Verbose("PostToServer: Posting \"{RequestBody}\" to {Endpoint}", requestBody, address.AbsoluteUri);

                var httpReq = WebRequest.CreateHttp(address);
                httpReq.ContentType = "application/json";
                httpReq.Method = "POST";

                using (var requestStream = new StreamWriter(httpReq.GetRequestStream()))
                    requestStream.Write(requestBody);

                using (var httpResponse = httpReq.GetResponse())
                    using (var readStream = new StreamReader(httpResponse.GetResponseStream() ?? Stream.Null))
                        return readStream.ReadToEnd();
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "PostToServer: Error for {Endpoint}", address.AbsoluteUri);
            }
            return null;
        }
    }
}
