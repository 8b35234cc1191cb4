using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;
using Dalrotia.Spotlight.Common.Interface.Licensing;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Updater;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.Common;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EpModules;
using Dalrotia.Spotlight.Service.Plugin.Interface;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Junk;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support;
using DryIoc;
using DryIoc.MefAttributedModel;
using Moq;
using Xunit;

namespace Spotlight.Tests.ServiceCore
{
    public sealed partial class ServiceCoreTests
    {
        [Fact]
        public void A_value_stored_by_its_writer_is_found_by_its_readers_in_the_global_settings()
        {
            // The resolve that SmartScanner records uses up the free once-a-day resolve of the speed-up resolvers.
            _container.RegisterInstance<IIssueScannerResolver>(new FakeScanner(IssueType.JunkFiles, 0), IfAlreadyRegistered.AppendNotKeyed);
            _container.RegisterInstance(Mock.Of<ILicenseFeatureProvider>());
            _container.RegisterExports(new[] { typeof(JunkSmartScannerResolverMode) });
            var resolverMode = _container.Resolve<IJunkSmartScannerResolverMode>();
            Assert.Equal(ResolverMode.Free, resolverMode.Mode);

            var smartScanner = _container.Resolve<ISmartScanner>();
            smartScanner.StartScan(1, new[] { IssueType.JunkFiles }, ScanContext.UserInitiated, ExecutionMode.Parallel);
            smartScanner.StartResolve(1, new[] { IssueType.JunkFiles }, new IIssueDetail[0], ExecutionMode.Parallel);

            Assert.Equal(ResolverMode.FreeNone, resolverMode.Mode);

            // Web protection that the user switched off stays off when the updater applies the last choice on the toolkit's connect.
            var webProtection = new Mock<INetProtectionApi>();
            webProtection.Setup(w => w.StopProtection()).Returns(Result<bool, EpSdkError>.Success(true));
            webProtection.Setup(w => w.StopProtectionAsTrusted()).Returns(Result<bool, EpSdkError>.Success(true));
            _container.RegisterInstance(webProtection.Object);
            _container.RegisterInstance(Mock.Of<IEndpointProtectionInfo>(i => i.IsProtectionSdkInstalled));
            _container.RegisterInstance(Mock.Of<IProtectionModulesAvailability>(a => a.IsAvailable(It.IsAny<AntivirusModule>())));
            _container.RegisterInstance(Mock.Of<IAntivirusModuleServiceHost>(s => s.GetStatus(It.IsAny<GetStatusArgs>()) == new GetStatusResponse { Status = AntivirusModuleStatus.Enabled }));
            _container.RegisterInstance(Mock.Of<IRealTimeProtectionApi>());
            _container.RegisterInstance(Mock.Of<IRealTimeProtectionConfiguratorApi>());
            _container.RegisterInstance(Mock.Of<IAntivirusUpdater>());
            _container.RegisterInstance(Mock.Of<IEpSdkApi>());
            _container.RegisterInstance(Mock.Of<IHostCommunicationService>());
            _container.RegisterExports(new[] { typeof(ProtectionModulesStatusFactory) });
            _container.Register<ProtectionModulesStatusUpdater>();

            _container.Resolve<IProtectionModulesStatus>().SetStatus(AntivirusModule.WebGuard, AntivirusModuleStatus.Disabled).Wait();
            _container.Resolve<ProtectionModulesStatusUpdater>().Start();

            webProtection.Verify(w => w.StopProtectionAsTrusted(), Times.Once);
            webProtection.Verify(w => w.StartProtection(), Times.Never);
        }
    }
}
