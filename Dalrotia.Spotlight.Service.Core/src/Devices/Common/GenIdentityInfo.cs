/*
 * Provides identifiers for this installation. The installation id is a GUID read from, or written
 * to, a named value under the product's common registry key, then kept in memory. Endpoint id,
 * fingerprint and hardware id come from a device identifier library held in a Lazy, so the library
 * is created on the first of those calls.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using DryIocAttributes;
using Microsoft.Win32;

namespace Dalrotia.Spotlight.Service.Core.Devices.Common
{
    [ExportEx(typeof(IGenIdentityInfo))]
    internal class GenIdentityInfo : IGenIdentityInfo
    {
        public GenIdentityInfo(IRegistry registry, Lazy<IDeviceIdentifierLibrary> deviceIdentifierLibrary)
        {
            _registry = registry;
            _deviceIdentifierLibrary = deviceIdentifierLibrary;
        }

        public string GetInstallationId() => GetOrCreateGuid(ref _installationId, _installationIdValueName);

        public string GetEndpointId() => _deviceIdentifierLibrary.Value.GetEndpointId();

        public string GetFingerprint() => _deviceIdentifierLibrary.Value.GetFingerprint();

        public string GetHwId() => _deviceIdentifierLibrary.Value.GetHwId();

        /// <summary>
        /// Checks the cached field, then the registry, then writes a new GUID back, all under one
        /// lock so concurrent first calls cannot store two different ids. A blank value counts as
        /// missing. With useCachedValue false, both checks are skipped and a new GUID always
        /// replaces the stored one.
        /// </summary>
        private string GetOrCreateGuid(ref string cachedValue, string valueName, bool useCachedValue = true)
        {
            lock (_registryLock)
            {
                if (!string.IsNullOrWhiteSpace(cachedValue) && useCachedValue)
                {
                    return cachedValue;
                }

                cachedValue = (string) _registry.GetValue(_commonRegKey, valueName, string.Empty, false);

                if (!string.IsNullOrWhiteSpace(cachedValue) && useCachedValue)
                {
                    return cachedValue;
                }

                cachedValue = CreateNewGuid();
                _registry.SetValue(_commonRegKey, valueName, cachedValue, RegistryValueKind.String, false);

                return cachedValue;
            }
        }

        private static string CreateNewGuid() => Guid.NewGuid().ToString();

        private readonly IRegistry _registry;
        private readonly Lazy<IDeviceIdentifierLibrary> _deviceIdentifierLibrary;

        private readonly object _registryLock = new object();
        private readonly object _deviceIdentifierLock = new object();

        private readonly string _commonRegKey = ProductDefinitions.CommonRegKey;
        private readonly string _installationIdValueName = "GenInstallationId";
        /// <summary>
        /// Filled through the ref parameter on the first call, so later calls return it without
        /// reading the registry.
        /// </summary>
        private string _installationId;
    }
}
