/*
 * Keeps the running state of the web protection module in line with the state it should have. That
 * state is enabled only when the last configured setting says enabled and the module is reported
 * available. Update compares the expected state with the current status from the module service
 * host, and starts or stops web protection through the SDK when the two differ. Start runs Update
 * once, retries it on each SDK Connected event until it succeeds, and runs it again whenever
 * module availability changes.
 */
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;
using Serilog.Events;
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EpModules
{
    [ExportEx(typeof(IManagedService))]
    internal class ProtectionModulesStatusUpdater : IStartable
    {
        private readonly IProtectionModulesAvailability _protectionModulesAvailability;
        private readonly IEndpointProtectionInfo _endpointProtectionInfo;
        private readonly IAntivirusModuleServiceHost _antivirusModuleService;
        private readonly IGlobalSettings _settings;
        private readonly Lazy<IRealTimeProtectionConfiguratorApi> _realTimeProtectionConfiguratorApi;
        private readonly Lazy<INetProtectionApi> _netProtectionApi;
        private readonly Lazy<IEpSdkApi> _epSdkApi;
        private readonly Serilog.ILogger _logger;

        public ProtectionModulesStatusUpdater(
            IProtectionModulesAvailability protectionModulesAvailability,
            IEndpointProtectionInfo endpointProtectionInfo,
            IAntivirusModuleServiceHost antivirusModuleService,
            IGlobalSettings settings,
            Lazy<IRealTimeProtectionConfiguratorApi> realTimeProtectionConfiguratorApi,
            Lazy<INetProtectionApi> netProtectionApi,
            Lazy<IEpSdkApi> epSdkApi)
        {
            _logger = LoggerFactory.GetLogger<ProtectionModulesStatusUpdater>(Component.ModuleEpm);
            _protectionModulesAvailability = protectionModulesAvailability;
            _endpointProtectionInfo = endpointProtectionInfo;
            _antivirusModuleService = antivirusModuleService;
            _settings = settings;
            _realTimeProtectionConfiguratorApi = realTimeProtectionConfiguratorApi;
            _netProtectionApi = netProtectionApi;
            _epSdkApi = epSdkApi;
        }

        public void Start()
        {
            if (!_endpointProtectionInfo.IsProtectionSdkInstalled)
            {
                return;
            }

            if (!Update())
            {
                _epSdkApi.Value.Connected += OnConnected;
            }

            // Subscribed whatever the first result was. This handler discards the result of
            // Update.
            _protectionModulesAvailability.Updated += (s, e) => Update();
        }

        private void OnConnected(object sender, EventArgs e)
        {
            bool result = Update();
            if (result)
            {
                _epSdkApi.Value.Connected -= OnConnected;
            }
            else
            {
                _logger.Error("Failed to set the initial status for protection modules.");
            }
        }

        /// <summary>
        /// Only web protection is reconciled. The result is true when the state already matches or
        /// when the start or stop call reports success.
        /// </summary>
        private bool Update()
        {
            bool success = UpdateWebGuardState(GetExpectedModuleState(AntivirusModule.WebProtection));

            return success;
        }

        private bool UpdateWebGuardState(AntivirusModuleStatus newState)
        {
            var currentState = _antivirusModuleService.GetStatus(new GetStatusArgs { Module = AntivirusModule.WebProtection }).Status;

            // Equal states need no SDK call and count as success.
            if (currentState == newState)
            {
                _logger.Debug("WebProtection module already {State}", newState);
                return true;
            }

            if (newState == AntivirusModuleStatus.Enabled)
            {
                _logger.Debug("Enabling WebProtection");
                // The bool returned by the SDK becomes the result. An error is logged and turns
                // into false.
                return _netProtectionApi.Value.StartProtection().Match(
                    status => status,
                    error =>
                    {
                        error.Log(_logger, "Failed to enable WebProtection.");
                        return false;
                    });
            }
            _logger.Debug("Disabling WebProtection");
            // Any expected state other than Enabled leads here and stops protection through the
            // trusted stop call.
            return _netProtectionApi.Value.StopProtectionAsTrusted().Match(
              status => status,
              error =>
              {
                  error.Log(_logger, "Failed to disable WebProtection.");
                  return false;
              });
        }


        private AntivirusModuleStatus GetLastConfiguredModuleState(AntivirusModule module)
        {
            // Modules other than web protection always count as enabled. For web protection the
            // stored setting decides, and an unset setting reads as true.
            bool enabled = module != AntivirusModule.WebProtection ||
                (_settings.Read(SettingsSections.Antivirus, "LastWebProtectionStatus", true));

            return enabled ? AntivirusModuleStatus.Enabled : AntivirusModuleStatus.Disabled;
        }

        private AntivirusModuleStatus GetExpectedModuleState(AntivirusModule module)
        {
            // For example, a true setting with an unavailable module gives Disabled, and a false
            // setting gives Disabled whatever the availability; only a true setting with an
            // available module gives Enabled.
            var expected = GetLastConfiguredModuleState(module) == AntivirusModuleStatus.Enabled &&
                (_protectionModulesAvailability.IsAvailable(module))
                    ? AntivirusModuleStatus.Enabled
                    : AntivirusModuleStatus.Disabled;
            _logger.Debug("Expected module state for {Module} : {State}", module, expected);
            return expected;
        }
    }
}
