/*
 * Checks whether a license is in the smart scan grace period, and can start one.
 */
using Dalrotia.Acp.Resources.ConnectClient;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper.SmartScan
{
    public interface ISmartScanGracePeriodLogic
    {
        bool IsGracePeriod(LicenseInformation license);
        void StartGracePeriod();
    }
}
