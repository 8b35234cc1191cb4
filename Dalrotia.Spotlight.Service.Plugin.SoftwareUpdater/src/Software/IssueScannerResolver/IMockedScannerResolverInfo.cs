/*
 * Reports whether the scanner and the resolver are the mocked variants.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.IssueScannerResolver
{
    public interface IMockedScannerResolverInfo
    {
        bool IsMockedScanner { get; }
        bool IsMockedResolver { get; }
    }
}
