/*
 * Wraps an HTTP response as an ACP Message without interpreting the body. Headers, raw body text
 * and status code are copied over, and the protocol field is set to a fixed value. This converter
 * never produces an error result.
 */
using System.Linq;
using System.Threading.Tasks;
using Dalrotia.Acp.Messages;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Serialization;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest.Http;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Converters
{
    [ExportEx(typeof(IMessageResponseConverter))]
    internal class RestResponseAcpMessageConverter : IMessageResponseConverter
    {
        public async Task<Result<Message, RestError>> ConvertAsync(IHttpResponseMessage httpResponseMessage)
        {
            // Multi-valued headers are joined with single spaces, so values "a" and "b" become "a
            // b". Aggregate without a seed throws on a header that has no values.
            var headers = httpResponseMessage.Headers
                .ToDictionary(
                    element => element.Key,
                    element => element.Value
                        .Aggregate((current, next) => $"{current} {next}"));

            var acpMessage = new Message
            {
                Headers = new HeaderCollection(headers),
                Acp = "1.0",
                Payload = await httpResponseMessage.GetContentAsStringAsync(),
                StatusCode = httpResponseMessage.StatusCode
            };

            return acpMessage;
        }
    }
}
