using System;
using System.Collections.Generic;
using System.IO;
using Dalrotia.Common.ZipArchive;
using Dalrotia.Oxygen.Common;
using DryIoc;
using DryIoc.MefAttributedModel;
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

        private sealed class HostZipArchiveHandler : IZipArchiveHandler
        {
            public IReadOnlyList<(string FilePath, byte[] Bytes)> ExtractBytes(FileInfo zipFile) => new List<(string, byte[])>();
        }
    }
}
