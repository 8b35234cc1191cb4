/*
 * Reads two values under ProductDefinitions.RegKey on every property access: the scanner is mocked
 * when UseAVDummyScan is 1 (default 0), and the resolver is mocked when ResolveEnabled is 0
 * (default 1).
 */
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.IssueScannerResolver
{
    [ExportEx(typeof(IMockedScannerResolverInfo))]
    public class MockedScannerResolverInfo : IMockedScannerResolverInfo
    {
        private readonly IRegistry _registry;

        public MockedScannerResolverInfo(IRegistry registry)
        {
            _registry = registry;
        }

        public bool IsMockedScanner => _registry.ReadInteger(ProductDefinitions.RegKey, "UseAVDummyScan", 0) == 1;
        /// <summary>
        /// The sense is inverted: a missing value reads as 1, so the resolver is then not mocked.
        /// </summary>
        public bool IsMockedResolver => _registry.ReadInteger(ProductDefinitions.RegKey, "ResolveEnabled", 1) == 0;
    }
}
