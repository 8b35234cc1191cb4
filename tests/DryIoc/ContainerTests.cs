using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Dalrotia.Common.ZipArchive;
using Dalrotia.Oxygen.Common;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Timer;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Core.Ui;
using Dalrotia.Spotlight.Core.Ui.MainMenu;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Core.Utils;
using DryIoc;
using DryIoc.MefAttributedModel;
using Moq;
using Prism.DryIoc;
using Xunit;

namespace Spotlight.Tests.DryIoc
{
    /// <summary>The container as the service's ContainerFactory builds it, filled by RegisterExports from the parts' assemblies.</summary>
    public class ContainerTests
    {
        private static IContainer CreateServiceContainer()
        {
            var container = new Container(Rules.Default.WithMefRules()).WithMultipleSameContractNamesSupport();
            container.RegisterInstance(container);
            return container;
        }

        [Fact]
        public void Oxygen_Common_exports_resolve_with_their_exported_dependencies()
        {
            using var container = CreateServiceContainer();
            container.RegisterExports(typeof(OxygenConfiguration).Assembly);

            var configuration = container.Resolve<IOxygenConfiguration>();
            configuration.ProductName = "Spotlight";
            configuration.ProductVersion = "1.2";

            // The user agent provider got the one configuration singleton that the host set up.
            Assert.StartsWith("Spotlight/1.2/Win/", container.Resolve<IUserAgentProvider>().UserAgent);
            Assert.IsType<OxygenHttpClient>(container.Resolve<IOxygenHttpClient>());
        }

        [Fact]
        public void Keep_export_leaves_the_registration_made_before_it()
        {
            using var container = CreateServiceContainer();
            container.Register<IZipArchiveHandler, HostZipArchiveHandler>(Reuse.Singleton);

            container.RegisterExports(typeof(ZipArchiveHandler).Assembly);

            Assert.IsType<HostZipArchiveHandler>(container.Resolve<IZipArchiveHandler>());
        }

        [Fact]
        public void Disposing_the_container_disposes_its_singletons_and_ends_resolving()
        {
            var container = CreateServiceContainer();
            container.RegisterExports(typeof(OxygenConfiguration).Assembly);
            var client = container.Resolve<IOxygenHttpClient>();
            var lazyTimeouts = container.Resolve<Lazy<IOxygenTimeouts>>();

            container.Dispose();

            Assert.Throws<ObjectDisposedException>(() => client.CancelPendingRequests());
            var error = Assert.Throws<ContainerException>(() => lazyTimeouts.Value);
            Assert.Equal(Error.ContainerIsDisposed, error.Error);
        }

        [Fact]
        public void Exported_factory_members_make_their_services()
        {
            using var container = CreateServiceContainer();
            container.RegisterExports(typeof(ISystemPerformanceMonitor).Assembly);
            container.RegisterInstance(Mock.Of<IImpersonate>());
            container.RegisterInstance(Mock.Of<IRegistry>());

            // HostSettingsFactory.GetGlobal runs on the one factory object that also serves ISettingsFactory.
            var global = container.Resolve<IGlobalSettings>();
            Assert.Same(global, container.Resolve<IReadOnlyGlobalSettings>());
            Assert.Same(global, container.Resolve<ISettingsFactory>().GetGlobal());
            // HttpClientFactory.Create makes a new client at each resolve.
            Assert.NotSame(container.Resolve<HttpClient>(), container.Resolve<HttpClient>());
        }

        [Fact]
        public void Closed_generic_export_wins_over_the_open_generic_factory()
        {
            using var container = CreateServiceContainer();
            container.RegisterExports(typeof(ISystemPerformanceMonitor).Assembly);
            container.RegisterInstance(Mock.Of<IRegistry>());

            Assert.IsType<SystemPerformanceMonitorFactory>(container.Resolve<IFactory<IPeriodicTimer, ISystemPerformanceMonitor>>());
            Assert.Equal("Factory`2", container.Resolve<IFactory<IPeriodicTimer, IClock>>().GetType().Name);
        }

        [Fact]
        public void A_class_registered_again_for_a_service_replaces_its_earlier_registration()
        {
            // The main window's container.
            using var container = new Container(Rules.Default.WithAutoConcreteTypeResolution().WithMefAttributedModel()
                .WithoutThrowOnRegisteringDisposableTransient());

            // CoreUiModule maps IMainMenuViewModel to MainMenuViewModel, then again to the singleton behind the menu controllers.
            new CoreUiModule().RegisterTypes(new DryIocContainerExtension(container));

            Assert.Single(container.GetServiceRegistrations(), r => r.ServiceType == typeof(IMainMenuViewModel));
        }

        private sealed class HostZipArchiveHandler : IZipArchiveHandler
        {
            public IReadOnlyList<(string FilePath, byte[] Bytes)> ExtractBytes(FileInfo zipFile) => new List<(string, byte[])>();
        }
    }
}
