/*
 * Restarts the machine or closes the application, depending on a registry flag. When the
 * ResolveEnabled value under the product key is absent or holds the integer 1, it starts "shutdown
 * -r -t 0" for an immediate reboot and does not wait for that process. Otherwise it asks the app
 * shutdown service to shut down after a two-second delay.
 */
using System;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Common.Services;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    [ExportEx(typeof(ISystemRestartService))]
    internal class SystemRestartService : ISystemRestartService
    {
        private readonly IRegistryServiceClient _registry;
        private readonly IAppShutdownService _shutdownService;
        private readonly IProcessStarter _processStarter;
        private readonly ILogger _logger = LoggerFactory.GetLogger<SystemRestartService>();

        public SystemRestartService(IRegistryServiceClient registry,
            IAppShutdownService shutdownService,
            IProcessStarter processStarter)
        {
            _registry = registry;
            _shutdownService = shutdownService;
            _processStarter = processStarter;
        }

        public void Restart()
        {
            if (IsResolveEnabled())
            {
                _logger.Debug("Resolve is enabled, proceeding with restart");
                _processStarter.StartAndForget("shutdown", "-r -t 0");
            }
            else
            {
                _logger.Debug("Resolve is not enabled, proceeding with delayed shutdown");
                _shutdownService.ShutdownAsync(TimeSpan.FromSeconds(2));
            }
        }

        private bool IsResolveEnabled()
        {
            var response = _registry.GetValue(new RegistryValueArgs() {
                Key = ProductDefinitions.RegKey,
                ValueName = "ResolveEnabled"
            });

            // A missing value counts as enabled; a stored 0, or data that is not an int, such as
            // the string "1", counts as disabled.
            return !response.ContainsValue || ((response.Data as int?) == 1);
        }
    }
}
