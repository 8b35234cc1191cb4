using System.Collections.Generic;
using System.Threading.Tasks;
using Dalrotia.Acp;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Secure;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.User;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Moq;
using Xunit;

namespace Spotlight.Tests.ConnectServices
{
    // The user's profile as the launcher asks for it: from the backend, or the last one fetched
    // when the backend cannot answer.
    public class ProfileTests
    {
        private readonly GlobalSettings _settings = new GlobalSettings(new ServiceCore.StagingTests.Storage());
        private readonly Mock<ISecureApiService<ProfileInfoData>> _backend = new Mock<ISecureApiService<ProfileInfoData>>();

        private ProfileResourceProvider Provider() => new ProfileResourceProvider(new AcpMessageBroker("launcher"),
            Mock.Of<IOAuthTokenFeed>(), _backend.Object, new TaskRunner(), new ProfileCache(_settings));

        private void Backend(params Resource<ProfileInfoData>[] profiles) => _backend.Setup(b => b.GetAllAsync("")).ReturnsAsync(
            Result<CollectionResourceDocument<ProfileInfoData>, RestError>.Success(
                new CollectionResourceDocument<ProfileInfoData> { Data = new List<Resource<ProfileInfoData>>(profiles) }));

        [Fact]
        public async Task TheLastProfileFetchedIsKeptForWhenTheBackendFailsOrHasNone()
        {
            _backend.Setup(b => b.GetAllAsync("")).ReturnsAsync(Result<CollectionResourceDocument<ProfileInfoData>, RestError>.Error(new RestError("offline")));
            Assert.False((await Provider().GetProfileAsync()).HasValue());

            Backend(new Resource<ProfileInfoData> { Id = "u1", Type = "users", Attributes = new ProfileInfoData { FirstName = "Ada" } });
            Assert.Equal("Ada", (await Provider().GetProfileAsync()).ValueOrDefault().Attributes.FirstName);

            Backend();
            var cached = (await Provider().GetProfileAsync()).ValueOrDefault();
            Assert.Equal(("u1", "Ada"), (cached.Id, cached.Attributes.FirstName));
        }
    }
}
