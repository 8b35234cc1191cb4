/*
 * Scan kinds valued 0 to 2, so an unset field means the quick scan.
 */
namespace Dalrotia.Spotlight.Common.Interface.Services.Systray
{
	public enum ScanProfileId
	{
        AntivirusQuickScan,

		AntivirusFullScan,

        SmartScan
    }
}
