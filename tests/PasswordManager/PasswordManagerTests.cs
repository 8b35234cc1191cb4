using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Settings;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Serialization;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Response;
using Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Services;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Core.Telemetry;
using Dalrotia.Spotlight.Service.Licensing;
using Dalrotia.Spotlight.Service.Plugin.PasswordManager.Authentication;
using Dalrotia.Spotlight.Service.Plugin.PasswordManager.IdentityAssistant;
using Dalrotia.Spotlight.Service.Plugin.PasswordManager.IdentityAssistant.Status;
using Dalrotia.Spotlight.Service.Plugin.PasswordManager.Services;
using Dalrotia.Spotlight.Service.Plugin.PasswordManager.Settings;
using Moq;
using Xunit;

namespace Spotlight.Tests.PasswordManager
{
    public class PasswordManagerTests
    {
        private readonly Mock<IEmailServiceHost> _email = new Mock<IEmailServiceHost>();
        private readonly Mock<IIdentityAssistantLicense> _licence = new Mock<IIdentityAssistantLicense>();
        private readonly Mock<IBreachMonitorService> _breachMonitor = new Mock<IBreachMonitorService>();
        private readonly GlobalSettings _settings = new GlobalSettings(new ServiceCore.StagingTests.Storage());

        public PasswordManagerTests()
        {
            _licence.Setup(l => l.Feed).Returns(new Subject<Unit>());
            _licence.Setup(l => l.HasStandaloneLicenseAsync()).ReturnsAsync(false);
        }

        [Fact]
        public async Task TheIdentityScanReportsTheEmailsState_AndKeepsItsBreachesCached()
        {
            var token = Mock.Of<IAccessToken>(t => t.GetAsync() == Task.FromResult("token"));
            var cache = new BreachMonitorServiceCache(token, _breachMonitor.Object, Mock.Of<IBreachMonitorServiceWrapper>(), _settings,
                Mock.Of<IClock>(), _email.Object, new JsonConverter(Enumerable.Empty<IJsonConverterProvider>()));
            var scanner = new IdentityAssistantScanner(_email.Object, cache, _licence.Object);

            _email.Setup(e => e.GetEmail()).Returns(EmailProviderResponse.Empty);
            Assert.Equal(IdentityAssistantState.EmailNotAvailable, (await scanner.ScanAsync()).State);

            _email.Setup(e => e.GetEmail()).Returns(EmailProviderResponse.WindowsUser("me@home.example"));
            _breachMonitor.Setup(b => b.GetBreachedDataAsync(It.Is<BreachMonitorData>(d => d.Email == "me@home.example"), "token"))
                .ReturnsAsync(new BreachedData { HasBreaches = true, BreachesCount = 3 });
            var breached = await scanner.ScanAsync();
            Assert.Equal((IdentityAssistantState.LicensedBreached, 3, EmailSource.WindowsUser), (breached.State, breached.BreachesCount, breached.EmailSource));
            Assert.Equal(3, (await scanner.ScanAsync()).BreachesCount);
            _breachMonitor.Verify(b => b.GetBreachedDataAsync(It.IsAny<BreachMonitorData>(), It.IsAny<string>()), Times.Once);
            _breachMonitor.Verify(b => b.IsSubscribedAsync(It.IsAny<BreachMonitorData>(), It.IsAny<string>()), Times.Never);

            _licence.Setup(l => l.HasBundleLicense()).Returns(true);
            _breachMonitor.Setup(b => b.IsSubscribedAsync(It.IsAny<BreachMonitorData>(), "token")).ReturnsAsync(true);
            Assert.Equal(IdentityAssistantState.Subscribed, (await scanner.ScanAsync()).State);
        }

        [Fact]
        public void TheIdentityResolveLeavesAnExcludedDetailUnsubscribed()
        {
            var scanner = Mock.Of<IIdentityAssistantScanner>(s => s.ScanAsync() == Task.FromResult(new ScanResult(IdentityAssistantState.LicensedBreached, "me@home.example", EmailSource.WindowsUser, 3)));
            var cache = new Mock<IBreachMonitorServiceCache>();
            cache.Setup(c => c.SubscribeAsync()).ReturnsAsync(true);
            _licence.Setup(l => l.HasBundleLicense()).Returns(true);
            var resolver = new IdentityAssistantScannerResolver(scanner, cache.Object, _licence.Object, Mock.Of<IEventTracker>(), new TaskRunner());
            var scanned = new TaskCompletionSource<ScanFinishedEventArgs>();
            var resolved = new TaskCompletionSource<ResolveFinishedEventArgs>();
            resolver.ScanFinished += (s, e) => scanned.TrySetResult(e);
            resolver.ResolveFinished += (s, e) => resolved.TrySetResult(e);

            resolver.StartScan(1, System.Threading.CancellationToken.None, ScanContext.Regular);
            Assert.True(scanned.Task.Wait(5000));
            resolver.StartResolve(1, resolver.GetDetails(IssueType.IdentityAssistantInactive).ToList());
            Assert.True(resolved.Task.Wait(5000));

            Assert.Equal(0ul, resolved.Task.Result.ResolvedItems.Single().Value);
            cache.Verify(c => c.SubscribeAsync(), Times.Never);
        }

        [Fact]
        public void TheTileAndDashboardComeFromTheProductsTheStatusReports()
        {
            var factory = new IdentityAssistantProductsFactory(new JsonConverter(Enumerable.Empty<IJsonConverterProvider>()));
            var products = factory.Create(@"{""products"":{""identityAssist"":{""subscriptionStatus"":""active"",""tileAction"":""dashboard"",""dashboard"":{""path"":""/ia/home""}},
                                                          ""dwmLite"":{""subscriptionStatus"":""gone"",""tileAction"":""openUpsell""}}}").ValueOrThrow("no products");
            Assert.Equal(new[] { "Premium=Active(Dashboard)", "Lite=None(OpenUpsell)" }, products.Select(p => p.ToString()));
            Assert.False(factory.Create("{not json").HasValue());

            var status = new Mock<IIdentityAssistantStatus>();
            status.Setup(s => s.Products).Returns(products);
            var host = new IdentityAssistantServiceHost(null, status.Object, _licence.Object, new TaskRunner());
            Assert.Equal((true, TileAction.Dashboard, "/ia/home", IdentityAssistLicense.None),
                (host.IsSupported().Data, host.GetTileAction().Data, host.GetDashboardPath().Data, host.GetLicense().Data));

            status.Setup(s => s.Products).Returns(products.Skip(1).ToList());
            _licence.Setup(l => l.HasStandaloneLicenseAsync()).ReturnsAsync(true);
            Assert.Equal((true, TileAction.None, "", IdentityAssistLicense.IA1),
                (host.IsSupported().Data, host.GetTileAction().Data, host.GetDashboardPath().Data, host.GetLicense().Data));
        }

        [Fact]
        public void TheBreachMonitorHidesFromSmartScanOnlyForLicensedUsersWhoAskedSo()
        {
            var mainLicence = new Mock<ILicenseProvider>();
            mainLicence.Setup(l => l.GetMainLicense()).Returns(new LicenseInformation());
            var provider = new IdentityAssistantSettingsProvider(mainLicence.Object, Mock.Of<IBreachMonitorServiceWrapper>(), _licence.Object, _settings, new TaskRunner());

            Assert.True(provider.SetSetting("ShowInSmartScan", false));
            Assert.True(_settings.Read(SettingsSections.SmartScan, "ExcludeBreachMonitor", false));
            Assert.True(provider.GetSetting<bool>("ShowInSmartScan"));

            _licence.Setup(l => l.HasStandaloneLicenseAsync()).ReturnsAsync(true);
            Assert.False(provider.GetSetting<bool>("ShowInSmartScan"));
            provider.Reset<bool>("ShowInSmartScan");
            Assert.True(provider.GetSetting<bool>("ShowInSmartScan"));
        }
    }
}
