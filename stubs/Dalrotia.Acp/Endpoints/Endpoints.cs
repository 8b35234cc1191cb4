// Replaces IEndpoint, IEndpointRepository and EndpointRepository of the maker's Dalrotia.Acp library: the peers connected to this broker.
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Acp.Messages.JsonApi;
using Newtonsoft.Json;

namespace Dalrotia.Acp.Endpoints
{
    /// <summary>A peer connected to the broker, for example a process on the other end of a named pipe.</summary>
    public interface IEndpoint
    {
        [JsonProperty("id")]
        string Id { get; }

        /// <summary>The name the peer gave in its handshake; empty until then.</summary>
        [JsonProperty("name")]
        string Name { get; }

        /// <summary>The transport, for example "named-pipe".</summary>
        [JsonProperty("type")]
        string Type { get; }

        /// <summary>The hosts whose resources the peer serves.</summary>
        [JsonProperty("hosts")]
        IReadOnlyCollection<string> Hosts { get; }
    }

    public interface IEndpointRepository
    {
        event EventHandler<IEndpoint> EndpointAdded;

        event EventHandler<IEndpoint> EndpointRemoved;

        IReadOnlyCollection<IEndpoint> Endpoints { get; }

        void Add(IEndpoint endpoint);

        /// <summary>Replaces the endpoint with the same Id (after a handshake has told more about the peer).</summary>
        void Update(IEndpoint endpoint);

        void Remove(string endpointId);
    }

    /// <summary>Thread-safe list of connected endpoints, also served as JSON:API resources of type "endpoints".</summary>
    public class EndpointRepository : IEndpointRepository, Acp.IResourceRepository<IEndpoint>
    {
        public const string EndpointTypeName = "endpoints";

        private readonly object _lock = new object();
        private readonly List<IEndpoint> _endpoints = new List<IEndpoint>();

        public event EventHandler<IEndpoint> EndpointAdded;

        public event EventHandler<IEndpoint> EndpointRemoved;

        public event EventHandler<Resource<IEndpoint>> ResourceAdded;

        public event EventHandler<Resource<IEndpoint>> ResourceRemoved;

        public IReadOnlyCollection<IEndpoint> Endpoints
        {
            get
            {
                lock (_lock)
                {
                    return _endpoints.ToList();
                }
            }
        }

        public void Add(IEndpoint endpoint)
        {
            if (endpoint == null)
            {
                throw new ArgumentNullException(nameof(endpoint));
            }

            lock (_lock)
            {
                _endpoints.RemoveAll(e => e.Id == endpoint.Id);
                _endpoints.Add(endpoint);
            }

            EndpointAdded?.Invoke(this, endpoint);
            ResourceAdded?.Invoke(this, ToResource(endpoint));
        }

        public void Update(IEndpoint endpoint)
        {
            Add(endpoint);
        }

        public void Remove(string endpointId)
        {
            IEndpoint removed;
            lock (_lock)
            {
                removed = _endpoints.FirstOrDefault(e => e.Id == endpointId);
                if (removed == null)
                {
                    return;
                }

                _endpoints.Remove(removed);
            }

            EndpointRemoved?.Invoke(this, removed);
            ResourceRemoved?.Invoke(this, ToResource(removed));
        }

        public IReadOnlyCollection<Resource<IEndpoint>> GetAll() => Endpoints.Select(ToResource).ToList();

        public Resource<IEndpoint> Get(string id)
        {
            var endpoint = Endpoints.FirstOrDefault(e => e.Id == id);
            return endpoint == null ? null : ToResource(endpoint);
        }

        private static Resource<IEndpoint> ToResource(IEndpoint endpoint)
        {
            return new Resource<IEndpoint> { Id = endpoint.Id, Type = EndpointTypeName, Attributes = endpoint };
        }
    }

    /// <summary>A plain endpoint record.</summary>
    public class Endpoint : IEndpoint
    {
        public Endpoint(string id, string name, string type, IEnumerable<string> hosts)
        {
            Id = id;
            Name = name ?? string.Empty;
            Type = type;
            Hosts = (hosts ?? Enumerable.Empty<string>()).ToList();
        }

        public string Id { get; }

        public string Name { get; }

        public string Type { get; }

        public IReadOnlyCollection<string> Hosts { get; }
    }
}
