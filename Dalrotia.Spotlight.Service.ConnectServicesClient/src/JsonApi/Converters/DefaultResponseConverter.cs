/*
 * Turns an HTTP response into a Result. It reads the body as a string and checks the status for an
 * error first, deserializing the body into T only when no error is found. Statuses of 400 and
 * above become a RestError. A 451 becomes an EmbargoCountryError when the first error code in its
 * body matches the constant. When T is a Document, a body carrying JSON:API errors becomes a
 * JsonApiError even on a success status.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Serialization;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Extensions;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Extensions;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest.Http;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Converters
{
    [ExportEx(typeof(IDefaultResponseConverter))]
    public class DefaultResponseConverter : IDefaultResponseConverter
    {
        private const int EmbargoCountryStatusCode = 451;
        private const string EmbargoCountryErrorCode = "929";
        private readonly IJsonConverter _jsonConverter;

        public DefaultResponseConverter(IJsonConverter jsonConverter)
        {
            _jsonConverter = jsonConverter;
        }

        public async Task<Result<T, RestError>> ConvertAsync<T>(IHttpResponseMessage httpResponseMessage)
        {
            string content = await httpResponseMessage.GetContentAsStringAsync();

            RestError error = ExtractError(httpResponseMessage.StatusCode, content);
            // An error from the status takes priority, so the body is deserialized into T only for
            // statuses below 400.
            return error != null ? error : ExtractResult<T>(content);
        }

        private Result<T, RestError> ExtractResult<T>(string content)
        {
            T result;

            try
            {
                result = _jsonConverter.Deserialize<T>(content);
            }
            catch (Exception e)
            {
                // Any deserialization failure becomes an error result whose message embeds the
                // exception's text.
                return Result<T, RestError>.Error(new RestError(
                    $"Unable to parse response : {e}"));
            }

            // Non-Document types are returned as they are through the implicit conversion to
            // Result; only documents are checked for embedded errors.
            if (!typeof(Document).IsAssignableFrom(typeof(T)))
            {
                return result;
            }

            // The cast through object lets the generic T be treated as Document once the runtime
            // check above has passed.
            var document = Cast<T, Document>(result);

            if (!document.HasError())
            {
                return Result<T, RestError>.Success(result);
            }

            return Result<T, RestError>.Error(new JsonApiError(document.Errors));
        }

        private RestError ExtractError(HttpStatusCode statusCode, string content)
        {
            if (!IsErrorCode(statusCode))
            {
                return null;
            }

            // Only a 451 body is parsed here. If it fails to parse, the parse error is returned
            // instead of a status error.
            if (statusCode == (HttpStatusCode) EmbargoCountryStatusCode)
            {
                AcpErrorResponse response;
                try
                {
                    response = _jsonConverter.Deserialize<AcpErrorResponse>(content);
                }
                catch (Exception e)
                {
                    return new RestError(
                        $"Unable to parse response : {e}");
                }

                // Only the first error is checked, so a 451 whose first code differs or is missing
                // falls through to a generic RestError with the raw content.
                if (response?.Errors?.FirstOrDefault()?.Code == EmbargoCountryErrorCode)
                {
                    return new EmbargoCountryError(response.Errors);
                }
            }

            return new RestError(statusCode, content);
        }

        private static T Cast<TFrom, T>(TFrom source)
        {
            return (T) (object) source;
        }

        /// <summary>
        /// For example, 399 is not treated as an error, while 400, 401 and 500 are.
        /// </summary>
        private static bool IsErrorCode(HttpStatusCode code) => (int) code >= 400;
    }
}
