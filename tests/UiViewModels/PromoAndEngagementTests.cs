using System;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Browser;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.UI.Common.Interface.Settings;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.Helper.SmartScan;
using Dalrotia.Spotlight.UI.ViewModels.Helper.UserRegistration;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Html;
using Moq;
using Xunit;

namespace Spotlight.Tests.UiViewModels
{
    public class PromoTypeTests
    {
        private static readonly DateTime Now = new DateTime(2024, 5, 1, 0, 0, 0, DateTimeKind.Utc);
        private readonly Mock<IReadOnlyProductFeatureSet> _features = new Mock<IReadOnlyProductFeatureSet>();
        private readonly Mock<ICurrentUserSettings> _settings = new Mock<ICurrentUserSettings>();
        private readonly PromoTypeProvider _provider;

        public PromoTypeTests()
        {
            var clock = new Mock<IClock>();
            clock.Setup(c => c.UtcNow).Returns(Now);
            _settings.Setup(s => s.Read(SettingsSections.Debug, "GracePeriodEnd", DateTime.MinValue)).Returns(DateTime.MinValue);
            _provider = new PromoTypeProvider(new ZalneTiaFeature(_features.Object), new SmartScanGracePeriodLogic(_settings.Object, clock.Object));
        }

        private static LicenseInformation License(string appId, int ageInDays) => new LicenseInformation
        {
            LicenseId = "lic",
            Type = LicenseType.Subscription,
            App = new AppInformation { AppType = AppType.Bundle, Id = appId },
            CreationDate = Now.AddDays(-ageInDays)
        };

        [Fact]
        public void FreeAdFreeAndPrime_AreDecidedBeforeTheGracePeriod()
        {
            Assert.Equal(PromoType.Default, _provider.GetPromoType(null));
            Assert.Equal(PromoType.Default, _provider.GetPromoType(new LicenseInformation { Type = LicenseType.Free }));
            Assert.Equal(PromoType.Default, _provider.GetPromoType(License("aps50", 1)));
            Assert.Equal(PromoType.Disabled, _provider.GetPromoType(License("aps10", 1)));
        }

        [Fact]
        public void PaidLicense_IsNonIntrusiveOnlyInItsFirstSixtyDays_AndNotInTheZalneTiaEdition()
        {
            Assert.Equal(PromoType.NonIntrusive, _provider.GetPromoType(License("aapl0", 59)));
            Assert.Equal(PromoType.Default, _provider.GetPromoType(License("aapl0", 61)));

            _features.Setup(f => f.Contains("ZalneTiaEdition")).Returns(true);
            Assert.Equal(PromoType.Default, _provider.GetPromoType(License("aapl0", 59)));
        }
    }

    public class UserEngagementTests
    {
        [Fact]
        public void OneFlowAtATime_OnlyItsOwnExitFreesTheSlot()
        {
            var regulator = new UserEngagementFlowRegulator();

            Assert.True(regulator.TryEnterFlow(UserEngagementFlow.Upsell));
            Assert.False(regulator.TryEnterFlow(UserEngagementFlow.Registration));

            regulator.ExitFlow(UserEngagementFlow.Registration);
            Assert.False(regulator.TryEnterFlow(UserEngagementFlow.Registration));

            regulator.ExitFlow(UserEngagementFlow.Upsell);
            Assert.True(regulator.TryEnterFlow(UserEngagementFlow.Registration));
        }

        [Fact]
        public async Task RegistrationCheck_ACancelledWaitLeavesTheOtherWaitingForTheProfileChange()
        {
            var profile = new Mock<IProfileServiceClient>();
            profile.Setup(p => p.GetProfile()).Returns(new ProfileResponse { Response = EResponse.Failed });
            var model = new UserProfileModel(profile.Object);
            using (var cancellation = new CancellationTokenSource())
            {
                var cancelled = model.IsUserRegisteredAsync(cancellation.Token);
                var waiting = model.IsUserRegisteredAsync(CancellationToken.None);
                cancellation.Cancel();
                await Assert.ThrowsAnyAsync<OperationCanceledException>(() => cancelled);

                profile.Setup(p => p.GetProfile()).Returns(new ProfileResponse { Response = EResponse.Ok, Profile = new ProfileInfoData { MailAddress = "user@mail.test" } });
                profile.Raise(p => p.ProfileChanged += null, EventArgs.Empty);
                Assert.True((await waiting).ValueOr(false));
            }
        }

        [Fact]
        public async Task RegistrationFlow_AProfileChangeBeforeTheFlowIsNotItsResult()
        {
            var profileModel = new Mock<IUserProfileModel>();
            var browser = new Mock<IInternetExplorerInfo>();
            browser.Setup(b => b.IsEmbeddingEnabled).Returns(true);
            var page = new Mock<IRegisterPageViewModel>();
            page.Setup(p => p.SetupUrlAsync(It.IsAny<UrlParams>())).ReturnsAsync(true);
            var flow = new UserRegistrationFlow(profileModel.Object, browser.Object, Mock.Of<IExternalBrowserOpenHelper>(),
                new Lazy<IRegisterPageViewModel>(() => page.Object), new UserEngagementFlowRegulator());

            profileModel.Raise(m => m.ProfileChanged += null, EventArgs.Empty);
            var result = flow.RegisterUserAsync();
            page.Raise(p => p.Closed += null, page.Object, ClosingReason.Unknown);

            Assert.Equal(UserRegistrationFlowResult.None, await result);
        }

        [Fact]
        public void UsComplianceVerification_NeededOnlyForAPendingRegisteredUser_WithTheFeatureOn()
        {
            var profile = new Mock<IProfileServiceClient>();
            var features = new Mock<IReadOnlyProductFeatureSet>();
            var status = new UserUsComplianceStatus(new UserProfileModel(profile.Object), features.Object);
            void Profile(string mail, string approved) => profile.Setup(p => p.GetProfile()).Returns(new ProfileResponse
            {
                Response = EResponse.Ok,
                Profile = new ProfileInfoData { MailAddress = mail, UsComplianceApproved = approved }
            });

            Profile("user@mail.test", null);
            Assert.False(status.NeedsVerification());

            features.Setup(f => f.Contains("UpdateUnknownUsCompliantUserEnabled")).Returns(true);
            Assert.True(status.NeedsVerification());

            Profile("user@mail.test", "QUEUED");
            Assert.False(status.NeedsVerification());
            Profile(" ", null);
            Assert.False(status.NeedsVerification());
        }
    }
}
