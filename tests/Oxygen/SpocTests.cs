using System.Net;
using System.Net.Http;
using System.Threading;
using Dalrotia.Oxygen.Common;
using Dalrotia.Oxygen.Spoc;
using Newtonsoft.Json;
using Xunit;

namespace Spotlight.Tests.Oxygen
{
    public class SpocTests
    {
        private readonly IOxygenConfiguration _config = FakeServer.Configuration();

        [Fact]
        public void StorageKeepsOneRevisionPerEntityAndChannel()
        {
            using (var storage = new SpocStorage(_config))
            {
                var reg = new Registration { Entity = "licence", Channel = 2 };
                Assert.Equal(1, storage.Read(reg));

                storage.Write(new Registration { Entity = "licence", Channel = 2, Revision = 5 });
                storage.Write(new Registration { Entity = "licence", Channel = 2, Revision = 6 });
                storage.Write(new Registration { Entity = "licence", Channel = 3, Revision = 9 });

                Assert.Equal(6, storage.Read(reg));
                Assert.Equal(2, JsonConvert.DeserializeObject<Registration[]>(storage.Dump()).Length);
            }
        }

        [Fact]
        public void LongPollCallsBackOnlyForChangedRevisions()
        {
            var server = new FakeServer();
            var answer = new RegistrationArray
            {
                Registration = new System.Collections.Generic.List<Registration>
                {
                    new Registration { Entity = "licence", Channel = 1, Revision = 1, Payload = "same" },
                    new Registration { Entity = "messages", Channel = 1, Revision = 4, Payload = "new" }
                }
            };
            server.Responses.Enqueue(() => new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(JsonConvert.SerializeObject(answer)) });

            using (var storage = new SpocStorage(_config))
            using (var client = new SpocClient(_config, new OxygenTimeouts(), server.Client(_config), storage))
            {
                var called = new ManualResetEventSlim();
                string seen = null;
                client.Register((entity, channel, cookie, payload) => { seen += $"{entity}:{payload}"; }, "licence", 1);
                var cookie = client.Register((entity, channel, c, payload) => { seen += $"{entity}:{c}:{payload};"; called.Set(); }, "messages", 1);

                Assert.True(called.Wait(10000));
                Assert.Equal($"messages:{cookie}:new;", seen);
                Assert.Equal(4, storage.Read(new Registration { Entity = "messages", Channel = 1 }));
                var request = JsonConvert.DeserializeObject<RegistrationArray>(server.Bodies[0]);
                Assert.All(request.Registration, r => Assert.Equal(1, r.Revision));
            }
        }

        [Fact]
        public void A_callback_that_unregisters_everything_returns_instead_of_waiting_for_itself()
        {
            var server = new FakeServer();
            var answer = new RegistrationArray { Registration = new System.Collections.Generic.List<Registration> { new Registration { Entity = "messages", Channel = 1, Revision = 2 } } };
            server.Responses.Enqueue(() => new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(JsonConvert.SerializeObject(answer)) });

            using (var storage = new SpocStorage(_config))
            {
                var client = new SpocClient(_config, new OxygenTimeouts(), server.Client(_config), storage);
                var returned = new ManualResetEventSlim();
                client.Register((entity, channel, cookie, payload) => { client.UnregisterAll(); returned.Set(); }, "messages", 1);

                // Disposed only when the callback came back: otherwise the dispose would wait on the stuck poll too.
                Assert.True(returned.Wait(10000));
                client.Dispose();
            }
        }
    }
}
