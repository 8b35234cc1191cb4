using System;
using System.Collections.Concurrent;
using System.Net;
using Dalrotia.Acp;
using Dalrotia.Acp.Messages;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Service.Licensing.Profile;
using Xunit;

namespace Spotlight.Tests.Licensing
{
    /// <summary>
    /// The profile as the connect services publish it on the ACP broker, and the login changes the
    /// service reads from it.
    /// </summary>
    public class ProfileProviderTests
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

        [Fact]
        public void Published_profiles_make_the_user_registered_by_mail_and_their_changes_logins_and_logouts()
        {
            var broker = new AcpMessageBroker("spotlight");
            using (var provider = new ProfileProvider(broker))
            {
                var profiles = new BlockingCollection<Maybe<ProfileInfoData>>();
                var changes = new BlockingCollection<LoginStateChange>();
                provider.LoginStateChanges.Subscribe(changes.Add);
                provider.Profile.Subscribe(profiles.Add);
                Assert.False(Next(profiles).HasValue());
                Assert.False(provider.IsUserRegistered().HasValue());

                Publish(broker, null);
                Next(profiles);
                Assert.False(provider.IsUserRegistered().ValueOrDefault(true));
                Assert.False(provider.GetMailAddress().HasValue());

                Publish(broker, "ann@example.test");
                Next(profiles);
                Assert.Equal("ann@example.test", provider.GetMailAddress().ValueOrDefault());
                Publish(broker, "bob@example.test");
                Next(profiles);
                Publish(broker, " ");
                Next(profiles);
                foreach (var expected in new[] { LoginStateChange.LoggedIn, LoginStateChange.LoginChanged, LoginStateChange.LoggedOut })
                {
                    Assert.True(changes.TryTake(out var change, Wait));
                    Assert.Equal(expected, change);
                }

                // Refresh asks the launcher for the profile; an error answer changes nothing
                var status = HttpStatusCode.InternalServerError;
                broker.RegisterResource(new ResourceLocation("launcher", "/profiles"), request =>
                    broker.HandleResponse(Response.Create(request.Id, status, Document("carl@example.test"))));
                provider.Refresh();
                status = HttpStatusCode.OK;
                provider.Refresh();
                Assert.Equal("carl@example.test", Next(profiles).ValueOrDefault().MailAddress);
                Assert.True(provider.IsUserRegistered().ValueOrDefault());
            }
        }

        private static Maybe<ProfileInfoData> Next(BlockingCollection<Maybe<ProfileInfoData>> profiles)
        {
            Assert.True(profiles.TryTake(out var profile, Wait));
            return profile;
        }

        private static void Publish(IAcpMessageBroker broker, string mailAddress) =>
            broker.DispatchNotification(Notification.Create("POST", "/profiles", "launcher", Document(mailAddress)));

        private static SingleResourceDocument<ProfileInfoData> Document(string mailAddress) =>
            new SingleResourceDocument<ProfileInfoData>
            {
                Data = new Resource<ProfileInfoData> { Type = "profiles", Attributes = new ProfileInfoData { MailAddress = mailAddress } }
            };
    }
}
