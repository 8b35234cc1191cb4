using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Oxygen.Common;

namespace Spotlight.Tests.Oxygen
{
    /// <summary>
    /// Stands in for the network under the Oxygen clients: answers each request with the next
    /// queued response (or the default) and keeps the request bodies.
    /// </summary>
    internal class FakeServer : IOxygenHttpMessageHandlerFactory
    {
        public readonly Queue<Func<HttpResponseMessage>> Responses = new Queue<Func<HttpResponseMessage>>();
        public readonly List<string> Bodies = new List<string>();
        public Func<HttpResponseMessage> Default = () => new HttpResponseMessage(HttpStatusCode.NotModified);

        public HttpMessageHandler GetMessageHandler(IOxygenConfiguration configuration) => new Handler(this);

        public static IOxygenConfiguration Configuration()
        {
            var dir = Path.Combine(Path.GetTempPath(), "spotlight-tests", Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return new OxygenConfiguration { StoragePath = dir };
        }

        public IOxygenHttpClient Client(IOxygenConfiguration config) =>
            new OxygenHttpClient(config, this, new UserAgentProvider(config));

        private class Handler : HttpMessageHandler
        {
            private readonly FakeServer _server;

            public Handler(FakeServer server) => _server = server;

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                var body = request.Content == null ? null : await request.Content.ReadAsStringAsync();
                Func<HttpResponseMessage> next;
                lock (_server)
                {
                    _server.Bodies.Add(body);
                    next = _server.Responses.Count > 0 ? _server.Responses.Dequeue() : _server.Default;
                }

                return next();
            }
        }
    }
}
