using System.Linq;
using Dalrotia.Spotlight.Common.Utils.Worker;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.Optimizer;
using Dalrotia.Spotlight.Service.Plugin.Interface;
using Dalrotia.Spotlight.Service.Plugin.Interface.Worker;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup;
using DryIoc;
using DryIoc.MefAttributedModel;
using Xunit;

namespace Spotlight.Tests.SystemSpeedup
{
    public class CompositionTests
    {
        [Fact]
        public void ThePluginsExportsAndModuleRegisterWhenTheServiceComposes()
        {
            var container = new Container(Rules.Default.WithMefRules()).WithMultipleSameContractNamesSupport();
            container.RegisterExports(typeof(SystemSpeedupModule).Assembly.GetTypes());

            var resolvers = container.GetServiceRegistrations()
                .Where(r => r.ServiceType == typeof(IIssueScannerResolver))
                .Select(r => r.ImplementationType.Name);
            Assert.Superset(
                new[] { "JunkSmartScannerResolver", "RegistryScannerResolver", "StartupScannerResolver", "CookiesScannerResolver" }.ToHashSet(),
                resolvers.ToHashSet());
            Assert.True(container.IsRegistered<IWorkerProcessTask>(WorkerTaskId.JunkScanner));

            foreach (var module in container.ResolveMany<IModule>())
            {
                module.RegisterTypes(container);
            }

            Assert.True(container.IsRegistered<IOptimizerScannerService>(WorkerTaskId.Optimizer));
        }
    }
}
