/*
 * Startup service that launches the main UI in the active user session with the
 * ShowAfterProductUpdateDialog command-line action whenever the global setting
 * VersionBeforeManualUpdate holds a non-blank value. If that value is missing, empty or
 * whitespace, Start does nothing.
 */
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Utils;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Core.Utils.CommandLine;
using Serilog;

namespace Dalrotia.Spotlight.Service.Core.ProductUpdate
{
    [ExportEx(typeof(IManagedService))]
    public sealed class AfterProductUpdateService : IStartable
    {
        private readonly IGlobalSettings _settings;
        private readonly IImpersonate _impersonate;
        private readonly ILogger _logger = LoggerFactory.GetLogger<AfterProductUpdateService>();

        public AfterProductUpdateService(IGlobalSettings settings, IImpersonate impersonate)
        {
            _settings = settings;
            _impersonate = impersonate;
        }

        public void Start()
        {
            if (string.IsNullOrWhiteSpace(_settings.Read(SettingsSections.Misc, "VersionBeforeManualUpdate", string.Empty)))
            {
                return;
            }

            _logger.Verbose("Manual update is completed, starting UI now");
            var commandLineArgument = new CommandLineArgument(CommandLineActionId.ShowAfterProductUpdateDialog);
            // StartInActiveSession runs the UI in the interactive user's session rather than the
            // service's own. The setting is not cleared here, so each Start while it is still set
            // launches the UI again.
            _impersonate.StartInActiveSession(ProductDefinitions.MainUiPath, commandLineArgument.ToString());
        }
    }
}
