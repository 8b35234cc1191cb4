/*
 * Writes two string values under a fixed machine-wide registry key at startup, and does nothing
 * unless the endpoint protection SDK is reported as installed. Start creates the key when it is
 * missing and then calls SetRegistryValue once per value name. Both names receive the same
 * content, built from the company and product names.
 */
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Utils;
using DryIocAttributes;
using System.IO;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk
{
    [ExportEx(typeof(IManagedService))]
    public class AntivirusAppDetectionRegistryResolver : IStartable
    {
        private readonly IEndpointProtectionInfo _endpointProtectionInfo;
        private readonly IRegistry _registry;

        private readonly string _registryPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\X-AVCSD\EndpointProtection";
        private readonly string _registryValueContent = @"Software\" + ProductDefinitions.CompanyName + @"\" + ProductDefinitions.ProductName;
        private readonly string _registryMasterValueName = @"MasterKey";
        private readonly string _registryCompanyValueName = ProductDefinitions.CompanyName;

        public AntivirusAppDetectionRegistryResolver(IEndpointProtectionInfo endpointProtectionInfo, IRegistry registry)
        {
            _endpointProtectionInfo = endpointProtectionInfo;
            _registry = registry;
        }

        public void Start()
        {
            if (!_endpointProtectionInfo.IsProtectionSdkInstalled)
            {
                return;
            }

            if (!_registry.ContainsKey(null, _registryPath))
            {
                _registry.CreateKey(null, _registryPath);
            }

            SetRegistryValue(_registryMasterValueName, _registryValueContent);
            SetRegistryValue(_registryCompanyValueName, _registryValueContent);
        }

        private void SetRegistryValue(string valueName, string valueContent)
        {
            // The existence check takes the key path joined with the value name, such as a path
            // ending in EndpointProtection\MasterKey, while the write takes the key and the name
            // separately. The value is written only when the check fails, so a restart leaves a
            // matching value untouched.
            string fullRegistryValueName = Path.Combine(_registryPath, valueName);

            if (!_registry.ContainsValue(fullRegistryValueName, valueContent))
            {
                _registry.SetValue(_registryPath, valueName, valueContent, Microsoft.Win32.RegistryValueKind.String);
            }
        }
    }
}
