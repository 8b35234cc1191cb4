/*
 * Chooses the quarantine implementation from the protection SDK install state, which is checked on
 * every Create call. Both dependencies are Lazy, so only the branch taken resolves its dependency.
 */
using System;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EpQuarantine;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
	/// <summary>
	/// This class is responsible for creating the instance of the IAntivirusQuarantine
	/// instance based on the state of the SDK
	/// </summary>
	internal class AntivirusQuarantineAbstractFactory
	{
        private readonly IEndpointProtectionInfo _endpointProtectionInfo;
        private readonly Lazy<IQuarantineApi> _quarantineApi;
        private readonly Lazy<ILegacyAntivirusQuarantineFactory> _legacyAntivirusQuarantineFactory;

        public AntivirusQuarantineAbstractFactory([DependencyName(nameof(IEndpointProtectionInfo))] IEndpointProtectionInfo endpointProtectionInfo, Lazy<IQuarantineApi> quarantineApi, Lazy<ILegacyAntivirusQuarantineFactory> legacyAntivirusQuarantineFactory)
        {
            _endpointProtectionInfo = endpointProtectionInfo;
            _quarantineApi = quarantineApi;
            _legacyAntivirusQuarantineFactory = legacyAntivirusQuarantineFactory;
        }

        /// <summary>
        /// See <see cref="AntivirusQuarantineAbstractFactory"/> in class description.
        /// </summary>
        [ExportEx()]
        public IAntivirusQuarantine Create()
		{
			// Without the SDK, the legacy factory builds the quarantine, and its Lazy value is
			// created on first use here.
			if (!_endpointProtectionInfo.IsProtectionSdkInstalled)
			{
				return _legacyAntivirusQuarantineFactory.Value.Create();
			}

			// Each SDK-path call builds a new EndpointProtectionQuarantine around the same lazily
			// resolved quarantine API.
			IAntivirusQuarantine epQuarantine = new EndpointProtectionQuarantine(_quarantineApi.Value);

			return epQuarantine;
		}
	}
}
