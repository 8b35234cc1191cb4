/*
 * Converts an HTTP response asynchronously into a Result holding either a Message or a RestError;
 * unlike the generic converters, the success type is fixed to Message.
 */
using System.Threading.Tasks;
using Dalrotia.Acp.Messages;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest.Http;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Converters
{
    internal interface IMessageResponseConverter
    {
        Task<Result<Message, RestError>> ConvertAsync(IHttpResponseMessage httpResponseMessage);
    }
}
