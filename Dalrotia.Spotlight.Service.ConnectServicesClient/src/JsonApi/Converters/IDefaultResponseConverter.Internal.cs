/*
 * Converts an HTTP response asynchronously into a Result that holds either a value of the
 * caller-chosen type T or a RestError describing the failure.
 */
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest.Http;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Converters
{
    internal interface IDefaultResponseConverter
    {
        Task<Result<T, RestError>> ConvertAsync<T>(IHttpResponseMessage httpResponseMessage);
    }
}
