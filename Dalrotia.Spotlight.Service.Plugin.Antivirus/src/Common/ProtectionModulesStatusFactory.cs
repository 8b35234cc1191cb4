/*
 * Builds the protection modules status object, choosing between two implementations by whether the
 * protection SDK is installed. On the legacy path the antivirus modules status factory creates it.
 * Otherwise an EndpointProtectionModulesStatus is built from the real-time, network and SDK APIs,
 * together with the availability, updater, clock, settings, event tracker, settings service and a
 * periodic backoff timer. The three APIs and the legacy factory are held lazily, so only those the
 * chosen path needs are resolved.
 */
using System;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Timer;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Updater;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Core.Telemetry;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EpModules;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    internal class ProtectionModulesStatusFactory
    {
        /// <summary>
        /// Held as Lazy, so the legacy factory is never resolved when the SDK path is taken.
        /// </summary>
        private readonly Lazy<IAntivirusModulesStatusFactory> _antivirusModulesStatusFactory;
        private readonly IEndpointProtectionInfo _endpointProtectionInfo;
        /// <summary>
        /// The real-time, network and SDK APIs are Lazy, and their Value is read only on the SDK
        /// path, so none of them is resolved when the SDK is absent.
        /// </summary>
        private readonly Lazy<IRealTimeProtectionApi> _realtimeProtectionApi;
        private readonly Lazy<INetProtectionApi> _netProtectionApi;
        private readonly IProtectionModulesAvailability _protectionModulesAvailability;
        private readonly IAntivirusUpdater _antivirusUpdater;
        private readonly IClock _clock;
        private readonly IGlobalSettings _settings;
        private readonly IEventTracker _eventTracker;
        private readonly ISettingsServiceHost _settingsService;
        /// <summary>
        /// Passed through unchanged, so every status object this factory builds shares this one
        /// timer instance.
        /// </summary>
        private readonly IPeriodicTimer _statusBackoffTimer;
        private readonly Lazy<IEpSdkApi> _epSdkApi;

        public ProtectionModulesStatusFactory(Lazy<IAntivirusModulesStatusFactory> antivirusModulesStatusFactory,
            IEndpointProtectionInfo endpointProtectionInfo, Lazy<IRealTimeProtectionApi> realtimeProtectionApi,
            Lazy<INetProtectionApi> netProtectionApi,
            IProtectionModulesAvailability protectionModulesAvailability,
            IAntivirusUpdater antivirusUpdater, IClock clock, IGlobalSettings settings,
            IEventTracker eventTracker, ISettingsServiceHost settingsServiceHost,
            IPeriodicTimer statusBackoffTimer, Lazy<IEpSdkApi> epSdkApi)
        {
            _antivirusModulesStatusFactory = antivirusModulesStatusFactory;
            _endpointProtectionInfo = endpointProtectionInfo;
            _realtimeProtectionApi = realtimeProtectionApi;
            _netProtectionApi = netProtectionApi;
            _protectionModulesAvailability = protectionModulesAvailability;
            _antivirusUpdater = antivirusUpdater;
            _clock = clock;
            _settings = settings;
            _eventTracker = eventTracker;
            _settingsService = settingsServiceHost;
            _statusBackoffTimer = statusBackoffTimer;
            _epSdkApi = epSdkApi;
        }

        [ExportEx]
        public IProtectionModulesStatus Create()
        {
            if (!_endpointProtectionInfo.IsProtectionSdkInstalled)
            {
                return _antivirusModulesStatusFactory.Value.CreateStatus();
            }
            
            // The argument order must match the EndpointProtectionModulesStatus constructor;
            // reading the Lazy Values here resolves those APIs on first use.
            IProtectionModulesStatus protectionModulesStatus = new EndpointProtectionModulesStatus(
                _realtimeProtectionApi.Value, _netProtectionApi.Value, _protectionModulesAvailability, 
                _antivirusUpdater, _clock, _settings, _eventTracker, 
                _settingsService, _statusBackoffTimer, _epSdkApi.Value);
            return protectionModulesStatus;
        }
    }
}
