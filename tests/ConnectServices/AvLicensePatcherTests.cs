using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Dalrotia.Acp;
using Dalrotia.Acp.Messages;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Licensing;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.Antivirus;
using Moq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Spotlight.Tests.ConnectServices
{
    // The antivirus licence as the licence backend hands it on, after the patch for the legacy
    // antivirus products.
    public class AvLicensePatcherTests
    {
        private static LicenseInformation AntivirusSubscription() => new LicenseInformation
        {
            LicenseId = "l1",
            Type = LicenseType.Subscription,
            Subscription = "12",
            App = new AppInformation { Id = "avfree", Prototype = "antivirus", DisplayText = "Antivirus", Upgradeable = true }
        };

        private static async Task<LicenseInformation> PatchAsync(int productNumber, bool protectionSdkInstalled = false)
        {
            var license = AntivirusSubscription();
            var legacyProduct = new Mock<ILegacyAvProductInfoProvider>();
            legacyProduct.Setup(p => p.GetProductInfoAsync()).ReturnsAsync(Maybe.Some((productNumber, (bool?)null)));
            var patcher = new AvLicensePatcher(Mock.Of<IEndpointProtectionInfo>(i => i.IsProtectionSdkInstalled == protectionSdkInstalled), legacyProduct.Object);

            await patcher.PatchAsync(new List<LicenseInformation> { license });
            return license;
        }

        [Fact]
        public async Task TheLegacyProductIsTheOneTheAntivirusNamesInTheAboutSectionOfItsStatuses()
        {
            var broker = new AcpMessageBroker("launcher");
            var provider = new LegacyAvProductInfoProvider(broker);

            // no antivirus on the bus: no product, answered at once
            Assert.False((await provider.GetProductInfoAsync()).HasValue());

            broker.RegisterResource(new ResourceLocation("launcher.proxy.antivirus", "/app-statuses"), request =>
                broker.HandleResponse(Response.Create(request.Id, HttpStatusCode.OK, JObject.Parse(
                    @"{""data"":[{""type"":""app-statuses"",""id"":""1"",""attributes"":{""section"":""app_state"",""value"":{""status"":""ok""}}},
                                 {""type"":""app-statuses"",""id"":""2"",""attributes"":{""section"":""about"",""value"":{""product_number"":210,""is_locked"":true}}}]}"))));
            Assert.Equal((210, (bool?)true), (await provider.GetProductInfoAsync()).ValueOrDefault());

            var license = AntivirusSubscription();
            await new AvLicensePatcher(Mock.Of<IEndpointProtectionInfo>(), provider).PatchAsync(new List<LicenseInformation> { license });
            Assert.Equal(("avoe0", "Antivirus Pro", false), (license.App.Id, license.App.DisplayText, license.App.Upgradeable));
            Assert.Equal((LicenseType.Unknown, "1"), (license.Type, license.Subscription));
        }

        [Fact]
        public async Task OtherProductsAndMachinesWithTheProtectionSdkKeepTheSubscription()
        {
            foreach (var license in new[] { await PatchAsync(300), await PatchAsync(150, protectionSdkInstalled: true) })
            {
                Assert.Equal(LicenseType.Subscription, license.Type);
                Assert.Equal("avfree", license.App.Id);
                Assert.Equal("Antivirus", license.App.DisplayText);
            }
        }
    }
}
