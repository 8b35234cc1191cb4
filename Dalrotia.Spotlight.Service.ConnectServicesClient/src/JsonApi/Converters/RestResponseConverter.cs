/*
 * Chooses how to convert an HTTP response. A 401 is turned into an OAuthError before anything
 * else; a request for Message goes to the message converter; all other types go to the default
 * converter. The 401 check must come first because otherwise the message converter would return a
 * 401 as a successful Message, and the default converter would return a plain RestError.
 */
using System.Net;
using System.Threading.Tasks;
using Dalrotia.Acp.Messages;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Serialization;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest.Http;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Converters
{
    [ExportEx(typeof(IRestResponseConverter))]
    internal class RestResponseConverter : IRestResponseConverter
    {
        private readonly IMessageResponseConverter _messageResponseConverter;
        private readonly IDefaultResponseConverter _defaultResponseConverter;
        private readonly IJsonConverter _jsonConverter;

        public RestResponseConverter(
            IJsonConverter jsonConverter,
            IMessageResponseConverter messageResponseConverter,
            IDefaultResponseConverter defaultResponseConverter)
        {
            _jsonConverter = jsonConverter;
            _messageResponseConverter = messageResponseConverter;
            _defaultResponseConverter = defaultResponseConverter;
        }

        public async Task<Result<T, RestError>> ConvertAsync<T>(IHttpResponseMessage message)
        {
            OAuthError error = await ExtractOAuthErrorAsync(message);

            if (error != null)
            {
                return error;
            }

            if (typeof(T) == typeof(Message))
            {
                // The cast through object is needed because the compiler cannot relate
                // Result<Message, RestError> to Result<T, RestError>, even though T is Message on
                // this path.
                return (Result<T, RestError>) (object) await _messageResponseConverter.ConvertAsync(message);
            }

            return await _defaultResponseConverter.ConvertAsync<T>(message);
        }

        private async Task<OAuthError> ExtractOAuthErrorAsync(IHttpResponseMessage httpResponseMessage)
        {
            if (httpResponseMessage.StatusCode != HttpStatusCode.Unauthorized)
            {
                return null;
            }

            string content = await httpResponseMessage.GetContentAsStringAsync();
            // An empty or whitespace body skips deserialization. That case, or a null
            // deserialization result, yields a generic "Unknown authentication error" with no
            // description or errors.
            OAuthErrorResponse response = string.IsNullOrWhiteSpace(content)
                ? null
                : _jsonConverter.Deserialize<OAuthErrorResponse>(content);
            return response == null
                ? new OAuthError("Unknown authentication error", null, null)
                : new OAuthError(response.Error, response.ErrorDescription, response.Errors);
        }
    }
}
