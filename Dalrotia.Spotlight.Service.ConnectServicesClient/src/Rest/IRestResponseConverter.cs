/*
 * Converts an HTTP response asynchronously into a Result holding either a value of type T or a
 * RestError.
 */
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest.Http;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Rest
{
    public interface IRestResponseConverter
    {
        Task<Result<T, RestError>> ConvertAsync<T>(IHttpResponseMessage message);
    }
}
