using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Acp;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Caching;
using Dalrotia.Spotlight.Common.Utils.Caching.Implementation;
using Dalrotia.Spotlight.Common.Utils.Logging.Sensitive;
using Dalrotia.Spotlight.Common.Utils.Serialization;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Acp;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Configuration;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Secure;
using Dalrotia.Spotlight.Service.ConnectServicesClient.NamedPipes.ExternalCommunication;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Notifications;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest.Http;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest.Http.Caching;
using Dalrotia.Spotlight.Service.Core.Devices;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Licensing;
using DryIoc;
using DryIoc.MefAttributedModel;
using Moq;
using Xunit;

namespace Spotlight.Tests.ConnectServices
{
    // The REST client of the connect services as the service composes it, over a backend that the
    // test plays at the HTTP boundary.
    public class ConnectServicesTests
    {
        private sealed class Backend : IHttpMessageInvoker
        {
            public readonly List<IHttpRequestMessage> Requests = new List<IHttpRequestMessage>();
            public Func<IHttpRequestMessage, HttpResponseMessage> Answer = _ => Json(HttpStatusCode.OK, "{\"data\":[]}");

            public Task<IHttpResponseMessage> SendAsync(IHttpRequestMessage request, CancellationToken cancellationToken)
            {
                lock (Requests)
                {
                    Requests.Add(request);
                }

                return Task.FromResult<IHttpResponseMessage>(new HttpResponseMessageWrapper(Answer(request)));
            }
        }

        private sealed class TestClock : IClock
        {
            public DateTime UtcNow { get; set; } = new DateTime(2024, 1, 1, 10, 0, 0, DateTimeKind.Utc);
            public DateTime Now => UtcNow.ToLocalTime();
            public DateTimeOffset OffsetUtcNow => UtcNow;
        }

        private readonly Backend _backend = new Backend();
        private readonly Mock<IOAuthTokenProvider> _tokens = new Mock<IOAuthTokenProvider>();
        private readonly Mock<IBackendConfiguration> _configuration = new Mock<IBackendConfiguration>();
        private readonly IContainer _container = new Container(Rules.Default.WithMefRules()).WithMultipleSameContractNamesSupport();

        public ConnectServicesTests()
        {
            _configuration.Setup(c => c.BaseUri).Returns(new Uri("https://api.connect.test"));
            _tokens.Setup(t => t.GetTokenAsync()).ReturnsAsync(Token("tok1"));
            _container.RegisterExports(new[] { typeof(JsonConverter) });
            _container.RegisterExports(typeof(RestClient).Assembly.GetTypes());
            _container.RegisterInstance<IHttpMessageInvoker>(_backend);
            _container.RegisterInstance(_tokens.Object);
            _container.RegisterInstance(_configuration.Object);
        }

        private static OAuthToken Token(string accessToken) => new OAuthToken { TokenType = "Bearer", AccessToken = accessToken };

        private static HttpResponseMessage Json(HttpStatusCode status, string body) =>
            new HttpResponseMessage(status) { Content = new StringContent(body) };

        private ISecureApiService<License> Licenses => _container.Resolve<ISecureApiService<License>>();

        [Fact]
        public async Task ABundleAppIsFetchedWithTheUsersTokenAndTheServicesOfItsAppsCollected()
        {
            _backend.Answer = request =>
            {
                switch (request.RequestUri.AbsolutePath)
                {
                    case "/v2/apps/bundle":
                        return Json(HttpStatusCode.OK, "{\"data\":{\"type\":\"apps\",\"id\":\"bundle\",\"attributes\":{\"type\":\"bundle\"}," +
                                                       "\"relationships\":{\"apps\":{\"data\":[{\"type\":\"apps\",\"id\":\"vpn0\"},{\"type\":\"apps\",\"id\":\"av0\"}]}}}}");
                    case "/v2/apps/vpn0":
                        return Json(HttpStatusCode.OK, "{\"data\":{\"type\":\"apps\",\"id\":\"vpn0\",\"attributes\":{\"type\":\"standard_app\",\"service\":\"vpn\"}}}");
                    default:
                        return Json(HttpStatusCode.OK, "{\"data\":{\"type\":\"apps\",\"id\":\"av0\",\"attributes\":{\"type\":\"standard_app\",\"service\":\"antivirus\"}}}");
                }
            };

            var services = await _container.Resolve<IAppServicesProvider>().GetServiceIdsAsync("bundle");

            Assert.Equal(new[] { "vpn", "antivirus" }, services);
            Assert.Equal("https://api.connect.test/v2/apps/bundle", _backend.Requests[0].RequestUri.AbsoluteUri);
            Assert.All(_backend.Requests, r => Assert.Equal(HttpMethod.Get, r.Method));
            Assert.All(_backend.Requests, r => Assert.Equal("Bearer tok1", r.Authorization.ToString()));
        }

        [Fact]
        public async Task ADeviceAskedForOnTheBusBeforeTheBackendIsThereIsFetchedOnceItIsAndKept()
        {
            var settings = new Mock<IGlobalSettings>();
            var cached = new TaskCompletionSource<bool>();
            settings.Setup(s => s.Write(SettingsSections.ConnectServices, "Cache.Device", It.IsAny<Resource<Device>>())).Callback(() => cached.TrySetResult(true));
            _container.RegisterInstance(settings.Object);
            _container.RegisterExports(new[] { typeof(TaskRunner) });
            _backend.Answer = _ => Json(HttpStatusCode.OK, "{\"data\":{\"type\":\"devices\",\"id\":\"d1\",\"attributes\":{\"name\":\"Office PC\"}}}");
            var devices = _container.Resolve<IDeviceProvider>();
            var changed = new TaskCompletionSource<bool>();
            devices.DeviceChanged += (sender, args) => changed.TrySetResult(true);

            // The request waits on the bus until the connector serves the backend's resources; the
            // bus answers on its own threads.
            ((IStartable)devices).Start();
            Assert.Empty(_backend.Requests);
            new AcpMessageBrokerConnector(_container.Resolve<IAcpMessageBroker>(), Mock.Of<IAcnsConnectionManager>(),
                _container.Resolve<ISecureRestClient>(), _configuration.Object, _container.Resolve<ITaskRunner>()).Start();
            // The device is announced before it is written to the cache.
            await Task.WhenAny(Task.WhenAll(changed.Task, cached.Task), Task.Delay(TimeSpan.FromSeconds(30)));

            Assert.Equal("Office PC", devices.GetDevice().ValueOrDefault()?.Attributes.Name);
            // The connector may still be sending on the bus's threads: read the requests under the backend's lock.
            lock (_backend.Requests)
            {
                Assert.Equal("GET https://api.connect.test/v2/my-device", _backend.Requests.Select(r => r.Method + " " + r.RequestUri.AbsoluteUri).Distinct().Single());
            }
            settings.Verify(s => s.Write(SettingsSections.ConnectServices, "Cache.Device", It.Is<Resource<Device>>(d => d.Id == "d1")));
        }

        [Fact]
        public async Task ARejectedTokenIsMarkedExpiredAndTheCallRepeatedWithTheNextOne()
        {
            _tokens.SetupSequence(t => t.GetTokenAsync()).ReturnsAsync(Token("tok1")).ReturnsAsync(Token("tok2"));
            _backend.Answer = request => request.Authorization.Parameter == "tok1"
                ? Json(HttpStatusCode.Unauthorized, "{\"error\":\"invalid_token\"}")
                : Json(HttpStatusCode.OK, "{\"data\":[{\"type\":\"licenses\",\"id\":\"l1\",\"attributes\":{\"type\":\"trial\"}}]}");

            var licenses = await Licenses.GetAllAsync();

            Assert.Equal(LicenseType.Trial, licenses.Match(l => l.Data.Single().Attributes.Type, e => LicenseType.None));
            _tokens.Verify(t => t.MarkAsExpired(It.Is<OAuthToken>(token => token.AccessToken == "tok1")));
            Assert.Equal(2, _backend.Requests.Count);
        }

        [Fact]
        public async Task ATokenTheBackendKeepsRejectingEndsTheCallWithItsErrorAfterOneRepeat()
        {
            _backend.Answer = _ => Json(HttpStatusCode.Unauthorized, "{\"error\":\"invalid_token\"}");

            var call = Task.Run(() => Licenses.GetAllAsync());

            Assert.Same(call, await Task.WhenAny(call, Task.Delay(TimeSpan.FromSeconds(10))));
            Assert.IsType<OAuthError>((await call).Match(_ => null, e => e));
            Assert.Equal(2, _backend.Requests.Count);
        }

        [Fact]
        public async Task ErrorAnswersBecomeTheirRestErrors()
        {
            async Task<RestError> ErrorOf(HttpStatusCode status, string body)
            {
                _backend.Answer = _ => Json(status, body);
                return (await Licenses.GetAllAsync()).Match(_ => null, e => e);
            }

            Assert.IsType<EmbargoCountryError>(await ErrorOf((HttpStatusCode)451, "{\"errors\":[{\"code\":\"929\"}]}"));
            var unparsed = await ErrorOf(HttpStatusCode.ServiceUnavailable, "down");
            Assert.Equal(HttpStatusCode.ServiceUnavailable, unparsed.StatusCode);
            Assert.Equal("down", unparsed.Error);
            // A successful status whose document carries errors is an error too.
            var inDocument = Assert.IsType<JsonApiError>(await ErrorOf(HttpStatusCode.OK, "{\"errors\":[{\"code\":\"17\",\"title\":\"Gone\"}]}"));
            Assert.Equal("17", inDocument.Errors.Single().Code);
        }

        [Fact]
        public async Task AGetIsAnsweredFromTheCacheUntilItsMaxAgeHasPassed()
        {
            var clock = new TestClock();
            var policy = new HttpCachingPolicy(_configuration.Object);
            var pipeline = new ChainedCachingPipeline<CachedPayload>(new CacheSemaphoreStorage(),
                new ICache[] { new MemoryCache(clock, new DelicateLoggerFactory()) }, clock, policy);
            var invoker = new CachingHttpMessageInvoker(_backend, pipeline, policy);
            _backend.Answer = _ =>
            {
                var answer = Json(HttpStatusCode.OK, "{\"data\":[]}");
                answer.Headers.CacheControl = new System.Net.Http.Headers.CacheControlHeaderValue { MaxAge = TimeSpan.FromMinutes(1) };
                return answer;
            };
            Task<IHttpResponseMessage> Get(string path) =>
                invoker.SendAsync(new HttpRequestMessageWrapper(HttpMethod.Get, new Uri("https://api.connect.test" + path)), CancellationToken.None);

            await Get("/v2/licenses");
            var cached = await Get("/v2/licenses");
            Assert.Single(_backend.Requests);
            Assert.Equal("{\"data\":[]}", await cached.GetContentAsStringAsync());

            clock.UtcNow += TimeSpan.FromMinutes(2);
            await Get("/v2/licenses");
            Assert.Equal(2, _backend.Requests.Count);

            // Token requests never come from the cache.
            await Get("/v2/oauth");
            await Get("/v2/oauth");
            Assert.Equal(4, _backend.Requests.Count);
        }

        [Fact]
        public async Task AHostThatFailedIsWaitedForUntilItAnswersAgain()
        {
            var awaiter = new Mock<IDelayAwaiter>();
            awaiter.Setup(a => a.DelayAsync()).Returns(Task.CompletedTask);
            var delays = new Mock<IWebRequestDelayFactory>();
            delays.Setup(d => d.CreateAwaiter()).Returns(awaiter.Object);
            var invoker = new FailsafeHttpMessageInvoker(_backend, delays.Object);
            Task Send() => invoker.SendAsync(new HttpRequestMessageWrapper(HttpMethod.Get, new Uri("https://api.connect.test/v2/apps")), CancellationToken.None);

            _backend.Answer = _ => Json(HttpStatusCode.NotFound, "");
            await Send();
            await Send();
            awaiter.Verify(a => a.DelayAsync(), Times.Never());

            _backend.Answer = _ => Json(HttpStatusCode.BadGateway, "");
            await Send();
            _backend.Answer = _ => Json(HttpStatusCode.OK, "{}");
            await Send();
            await Send();

            awaiter.Verify(a => a.DelayAsync(), Times.Once());
            awaiter.Verify(a => a.Reset(), Times.Once());
        }

        [Fact]
        public async Task AnExternalRequestOpensTheResolvedPageInTheUsersSession()
        {
            var browser = new Mock<IDefaultBrowserLauncher>();
            _container.RegisterInstance(browser.Object);
            var impersonate = new Mock<IImpersonate>();
            impersonate.Setup(i => i.GetActiveSessionId()).Returns(Maybe.Some(3u));
            _container.RegisterInstance(impersonate.Object);
            _backend.Answer = _ => Json(HttpStatusCode.OK, "{\"data\":[{\"type\":\"payment-urls\",\"id\":\"p1\",\"attributes\":{\"url\":\"https://shop.connect.test/vpn\"}}]}");
            var handler = _container.Resolve<IExternalNamedPipeRequestHandler>();

            var reply = await handler.HandleRequestAsync("{\"c\":\"SVC.EXTERNAL.OPENWEBRESOURCE\",\"p\":{\"section\":\"upgrade\",\"serviceId\":\"vpn\"}}");

            Assert.Contains("OPENWEBRESOURCE.SUCCESS", reply);
            Assert.Equal("/v2/payment-urls?filter[app.service]=vpn&filter[scope]=app", Uri.UnescapeDataString(_backend.Requests.Single().RequestUri.PathAndQuery));
            browser.Verify(b => b.Open(new Uri("https://shop.connect.test/vpn"), 3u));

            // Every section but login needs a service; a page that resolves to nothing is an error.
            Assert.Equal("{}", await handler.HandleRequestAsync("{\"c\":\"SVC.EXTERNAL.OPENWEBRESOURCE\",\"p\":{\"section\":\"dashboard\"}}"));
            Assert.Equal("{}", await handler.HandleRequestAsync("{\"c\":\"SVC.OTHER\",\"p\":{\"section\":\"login\"}}"));
            _backend.Answer = _ => Json(HttpStatusCode.OK, "{\"data\":[]}");
            Assert.Contains("OPENWEBRESOURCE.ERROR", await handler.HandleRequestAsync("{\"c\":\"SVC.EXTERNAL.OPENWEBRESOURCE\",\"p\":{\"section\":\"renew\",\"serviceId\":\"vpn\"}}"));
            browser.Verify(b => b.Open(It.IsAny<Uri>(), It.IsAny<uint>()), Times.Once());
        }
    }
}
