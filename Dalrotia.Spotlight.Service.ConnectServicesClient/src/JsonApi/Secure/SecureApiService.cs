/*
 * Implements create, read and update calls for one JSON:API resource type over a rest client. The
 * path is fixed at construction and overrides the base class member, and requests go to
 * ServiceUri. Each public overload funnels into the protected document-based CreateAsync or
 * UpdateAsync, or sends a GET directly. Plain payloads are first wrapped as ACP resources through
 * CreateResource.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Configuration;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Resources;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Secure
{
    internal class SecureApiService<T> : ApiServiceBase, ISecureApiService<T>
        where T : class
    {
        private readonly ISecureRestClient _restClient;

        public SecureApiService(ISecureRestClient restClient, IBackendConfiguration configuration, string path)
            : base(configuration)
        {
            _restClient = restClient;
            Path = path;
        }

        protected override string Path { get; }

        public Task<Result<SingleResourceDocument<T>, RestError>> GetAsync(string id)
        {
            return _restClient.SendAsync<SingleResourceDocument<T>>(
                HttpMethod.Get,
                ServiceUri.AppendPath(id ?? string.Empty));
        }

        public Task<Result<CollectionResourceDocument<T>, RestError>> GetAllAsync(string filter = "")
        {
            // The filter is passed as the query string; the extension helpers supply filters that
            // begin with "?".
            return _restClient.SendAsync<CollectionResourceDocument<T>>(HttpMethod.Get, ServiceUri.AppendQuery(filter));
        }

        public Task<Result<SingleResourceDocument<T>, RestError>> CreateAsync(T payload)
        {
            return CreateAsync(CreateResource(payload));
        }

        public Task<Result<SingleResourceDocument<T>, RestError>> CreateAsync(Resource<T> payload)
        {
            return CreateAsync(new SingleResourceDocument<T>
            {
                Data = payload
            });
        }

        public async Task<Result<SingleResourceDocument<T>, RestError>> UpdateAsync(string resourceId, T payload)
        {
            var document = CreateResource(payload);
            // The id must be set on the wrapped resource, because the PUT body is the only place
            // the resource id appears.
            document.Data.Id = resourceId;
            return await UpdateAsync(document);
        }

        public Task<Result<SingleResourceDocument<T>, RestError>> UpdateAsync(Resource<T> payload)
        {
            return UpdateAsync(new SingleResourceDocument<T>
            {
                Data = payload
            });
        }

        protected Task<Result<SingleResourceDocument<T>, RestError>> CreateAsync(SingleResourceDocument<T> request)
        {
            return _restClient.SendAsync<SingleResourceDocument<T>, SingleResourceDocument<T>>(HttpMethod.Post, ServiceUri, request);
        }

        protected Task<Result<SingleResourceDocument<T>, RestError>> UpdateAsync(SingleResourceDocument<T> request)
        {
            // PUT goes to the collection URI rather than to an id-specific one, so callers must
            // supply the id inside the document.
            return _restClient.SendAsync<SingleResourceDocument<T>, SingleResourceDocument<T>>(HttpMethod.Put, ServiceUri, request);
        }

        protected static SingleResourceDocument<T> CreateResource(T payload)
        {
            return new SingleResourceDocument<T>
            {
                Data = payload.ToAcpResource()
            };
        }
    }
}
