/*
 * Chooses the updater implementation from the protection SDK install state, which is checked on
 * every Create call. Without the SDK, the modules-status factory's CreateUpdater supplies the
 * updater. With the SDK, a new EndpointProtectionUpdater receives the updater and product
 * information APIs plus telemetry, global settings and the scheduler. The SDK APIs and the
 * modules-status factory are Lazy, so only the branch taken resolves them.
 */
using System;
using System.Reactive.Concurrency;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Updater;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EpUpdater;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
	/// <summary>
	/// This class is responsible for creating the instance of the IAntivirusUpdater
	/// instance based on the state of the SDK
	/// </summary>
	internal class AntivirusUpdaterFactory
	{
        /// <summary>
        /// Used only on the legacy path, and resolved only then through Lazy.
        /// </summary>
        private readonly Lazy<IAntivirusModulesStatusFactory> _antivirusModulesStatusFactory;
        private readonly Lazy<IProductInformationApi> _productInformationApi;
        private readonly IEndpointProtectionInfo _endpointProtectionInfo;
        /// <summary>
        /// The telemetry host is injected by name, as is the endpoint protection info, so the
        /// container must register it under ITelemetryServiceHost.
        /// </summary>
        private readonly ITelemetryServiceHost _telemetry;
        private readonly Lazy<IUpdaterApi> _updaterApi;
        private readonly IGlobalSettings _globalSettings;
        private readonly IScheduler _scheduler;

        public AntivirusUpdaterFactory(Lazy<IAntivirusModulesStatusFactory> antivirusModulesStatusFactory, Lazy<IProductInformationApi> productInformationApi, Lazy<IUpdaterApi> updaterApi, [DependencyName(nameof(IEndpointProtectionInfo))] IEndpointProtectionInfo endpointProtectionInfo, 
            [DependencyName(nameof(ITelemetryServiceHost))] ITelemetryServiceHost telemetry, IGlobalSettings globalSettings, IScheduler scheduler)
        {
            _antivirusModulesStatusFactory = antivirusModulesStatusFactory;
            _productInformationApi = productInformationApi;
            _updaterApi = updaterApi;
	        _globalSettings = globalSettings;
	        _scheduler = scheduler;
            _endpointProtectionInfo = endpointProtectionInfo;
            _telemetry = telemetry;
        }

        /// <summary>
        /// See <see cref="AntivirusUpdaterFactory"/> in class description.
        /// </summary>
        [ExportEx()]
		public IAntivirusUpdater Create()
		{
			if (!_endpointProtectionInfo.IsProtectionSdkInstalled)
			{
				return _antivirusModulesStatusFactory.Value.CreateUpdater();
			}

			// Both Lazy APIs are first resolved here on the first SDK-path call. Telemetry,
			// settings and the scheduler are passed as already injected.
			IAntivirusUpdater epUpdater = new EndpointProtectionUpdater(_updaterApi.Value, _productInformationApi.Value, _telemetry, _globalSettings, _scheduler);
			
			return epUpdater;
		}
	}
}
