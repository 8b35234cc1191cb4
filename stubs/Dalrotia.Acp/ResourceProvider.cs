// Replaces Dalrotia.Acp.ResourceProvider<T> and IResourceRepository<T> of the maker's Dalrotia.Acp library: serves a repository as a read-only resource.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Dalrotia.Acp.Messages;
using Dalrotia.Acp.Messages.JsonApi;

namespace Dalrotia.Acp
{
    /// <summary>A set of resources that can be listed, read by id and watched for changes.</summary>
    public interface IResourceRepository<T>
    {
        event EventHandler<Resource<T>> ResourceAdded;

        event EventHandler<Resource<T>> ResourceRemoved;

        IReadOnlyCollection<Resource<T>> GetAll();

        Resource<T> Get(string id);
    }

    /// <summary>
    /// Answers GET on its location with the whole repository and GET on location/{id} with one resource (404 when
    /// unknown); other verbs get 405. Additions and removals are announced as POST and DELETE notifications on the
    /// location. A null repository serves an empty collection.
    /// </summary>
    public class ResourceProvider<T>
    {
        private readonly IResourceRepository<T> _repository;
        private readonly ResourceLocation _resourceLocation;
        private readonly IAcpMessageBroker _acpMessageBroker;

        public ResourceProvider(IResourceRepository<T> repository, ResourceLocation resourceLocation, IAcpMessageBroker acpMessageBroker)
        {
            _repository = repository;
            _resourceLocation = resourceLocation;
            _acpMessageBroker = acpMessageBroker;

            if (_repository != null)
            {
                _repository.ResourceAdded += (sender, resource) => Notify("POST", resource);
                _repository.ResourceRemoved += (sender, resource) => Notify("DELETE", resource);
            }
        }

        public void HandleMessage(Request request)
        {
            if (!string.Equals(request.Verb, "GET", StringComparison.OrdinalIgnoreCase))
            {
                _acpMessageBroker.HandleResponse(Response.Create(request.Id, HttpStatusCode.MethodNotAllowed));
                return;
            }

            var id = GetResourceId(request.Path);
            if (id == null)
            {
                var all = _repository?.GetAll().ToList() ?? new List<Resource<T>>();
                _acpMessageBroker.HandleResponse(Response.CreateCollection(request.Id, HttpStatusCode.OK, new CollectionResourceDocument<T> { Data = all }));
                return;
            }

            var resource = _repository?.Get(id);
            _acpMessageBroker.HandleResponse(resource == null
                ? Response.Create(request.Id, HttpStatusCode.NotFound)
                : Response.Create(request.Id, HttpStatusCode.OK, resource));
        }

        /// <summary>The id in "location/{id}", without any query; null for the location itself.</summary>
        private string GetResourceId(string path)
        {
            var withoutQuery = path?.Split('?')[0].TrimEnd('/') ?? string.Empty;
            var basePath = _resourceLocation.Path.TrimEnd('/');
            if (withoutQuery.Length <= basePath.Length)
            {
                return null;
            }

            var id = withoutQuery.Substring(basePath.Length).Trim('/');
            return id.Length == 0 ? null : Uri.UnescapeDataString(id);
        }

        private void Notify(string verb, Resource<T> resource)
        {
            _acpMessageBroker.DispatchNotification(Notification.Create(verb, _resourceLocation.Path, _resourceLocation.Host,
                new SingleResourceDocument<T> { Data = resource }));
        }
    }
}
