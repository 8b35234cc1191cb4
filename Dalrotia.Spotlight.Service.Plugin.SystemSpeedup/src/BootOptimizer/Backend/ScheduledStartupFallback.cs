/*
 * Keeps an autorun value under the local machine Run key in step with the boot store. When the
 * optimizer's active location holds items, or reading it fails, SetUp writes a value that starts
 * the service worker with the scheduled-startup task id. Otherwise it removes that value. The
 * value name is built once from the product's company and product names, so SetUp and Remove
 * address the same entry.
 */
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.BootOptimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response;
using Dalrotia.Spotlight.Service.Plugin.Interface.Worker;
using Microsoft.Win32;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.Backend
{
    [Export]
    public class ScheduledStartupFallback
    {
        private readonly string _registryStartupHelperEntry;
        private readonly IBootStoreServiceHost _bootStoreService;
        private readonly IRegistry _registry; 
        private readonly ILogger _logger = LoggerFactory.GetLogger<ScheduledStartupFallback>();
        /// <summary>
        /// Joins the hive name of Registry.LocalMachine with the Run subkey, giving the full key
        /// path string that the IRegistry calls take.
        /// </summary>
        private static string LocalMachineRun => Path.Combine(Microsoft.Win32.Registry.LocalMachine.Name, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run");

        public ScheduledStartupFallback(
            IBootStoreServiceHost bootStoreService, 
            IRegistry registry,
            IProduct product)
        {
            _bootStoreService = bootStoreService;
            _registry = registry;
            // For example, company "A" and product "B" give the value name "A B startup helper".
            _registryStartupHelperEntry = product.CompanyName + " " + product.ProductName + " startup helper";
        }

        /// <summary>
        /// Create a fallback for delayed startup: if scheduler is not able to start the delayed apps, we need an alternative
        /// </summary>
        public void SetUp()
        {
            // A failed read still counts, through the Response check below, so the fallback is
            // kept rather than dropped on an error.
            var delayedItems = _bootStoreService.GetItems(new BootStoreGetItemsArgs { Location = BootStoreLocation.OptimizerActive });

            // Delayed apps exist or failed to read them, so carry on the attempt to launch them
            if (delayedItems.ItemIds.Any() || delayedItems.Response != EResponse.Success )
            {
                // The worker path is quoted so a path with spaces stays one token, and the task id
                // follows it as an argument. The SetValue result only decides whether the debug
                // line is logged.
                if (_registry.SetValue(LocalMachineRun, _registryStartupHelperEntry, $"\"{ProductDefinitions.ServiceWorkerPath}\" {WorkerTaskId.TaskOptimizerScheduledStartup}", RegistryValueKind.String))
                {
                    _logger.Debug("Created autorun fallback entry for delayed apps");
                }
                // Returns whether or not the write succeeded, so Remove runs only when the read
                // succeeded and found no items.
                return;
            }

            Remove();
        }

        /// <summary>
        /// Remove the fallback (no deleyed apps)
        /// </summary>
        public void Remove()
        {
            // The && short-circuits, so DeleteValue runs only when the entry exists. The message
            // is logged only when both calls succeed.
            if (_registry.ContainsValue(LocalMachineRun, _registryStartupHelperEntry) && _registry.DeleteValue(LocalMachineRun, _registryStartupHelperEntry))
            {
                _logger.Debug("Removed autorun fallback entry for delayed apps");
            }
        }
    }
}
