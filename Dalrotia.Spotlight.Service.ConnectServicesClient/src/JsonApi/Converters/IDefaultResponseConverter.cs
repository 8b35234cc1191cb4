/*
 * Declares the conversion of an HTTP response into either a value of the caller's type or a
 * RestError, returned asynchronously.
 */
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Resources;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest.Http;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Converters
{
    public interface IDefaultResponseConverter
    {
        Task<Result<T, RestError>> ConvertAsync<T>(IHttpResponseMessage httpResponseMessage);
    }
}
