/*
 * Chooses the scanner implementation from the protection SDK install state, which is checked on
 * every Create call. With the SDK, the scanner is built from the smart and on-demand queues read
 * from the queue factory. Without it, a lazily resolved legacy factory builds it.
 */
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EpScanner;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.ScanQueue;
using DryIocAttributes;
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
	/// <summary>
	/// This class is responsible for creating the instance of the IAntivirusScanner
	/// instance based on the state of the SDK
	/// </summary>
	internal class AntivirusScannerAbstractFactory
	{
        private readonly IEndpointProtectionInfo _endpointProtectionInfo;
        private readonly Lazy<ILegacyAntivirusScannerFactory> _legacyAntivirusScannerFactory;
        /// <summary>
        /// This field is not Lazy, unlike the legacy factory, so the queue factory is resolved with
        /// this class even when only the legacy path runs.
        /// </summary>
        private readonly IScanQueueFactory _scanQueueFactory;

        public AntivirusScannerAbstractFactory([DependencyName(nameof(IEndpointProtectionInfo))] IEndpointProtectionInfo endpointProtectionInfo, Lazy<ILegacyAntivirusScannerFactory> legacyAntivirusScannerFactory, IScanQueueFactory scanQueueFactory)
        {
            _endpointProtectionInfo = endpointProtectionInfo;
            _legacyAntivirusScannerFactory = legacyAntivirusScannerFactory;
            _scanQueueFactory = scanQueueFactory;
        }

        /// <summary>
        /// See <see cref="AntivirusScannerAbstractFactory"/> in class description.
        /// </summary>
        [ExportEx()]
		[TrackDisposableTransient]
		public IAntivirusScanner Create()
		{
			if (!_endpointProtectionInfo.IsProtectionSdkInstalled)
			{
				return _legacyAntivirusScannerFactory.Value.Create();
			}

			// The smart queue is passed first and the on-demand queue second, so keep that order
			// if the constructor changes.
			IAntivirusScanner epScanner = new EndpointProtectionScanner(_scanQueueFactory.SmartScanQueue, _scanQueueFactory.OnDemandScanQueue);
			
			return epScanner;
		}
	}
}
