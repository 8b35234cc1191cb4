/*
 * Generic JSON:API client surface for one resource type T: fetch one by id, fetch all with an
 * optional filter, create from a bare payload or a full Resource, and update by id plus payload or
 * from a Resource. Every call yields a Result wrapping a resource document or a RestError.
 */
using System.Threading.Tasks;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Secure
{
    public interface ISecureApiService<T>
    {
        Task<Result<SingleResourceDocument<T>, RestError>> GetAsync(string id);

        /// <summary>
        /// The filter defaults to an empty string rather than null.
        /// </summary>
        Task<Result<CollectionResourceDocument<T>, RestError>> GetAllAsync(string filter = "");

        Task<Result<SingleResourceDocument<T>, RestError>> CreateAsync(T payload);

        Task<Result<SingleResourceDocument<T>, RestError>> CreateAsync(Resource<T> payload);

        Task<Result<SingleResourceDocument<T>, RestError>> UpdateAsync(string resourceId, T payload);

        Task<Result<SingleResourceDocument<T>, RestError>> UpdateAsync(Resource<T> payload);
    }
}
