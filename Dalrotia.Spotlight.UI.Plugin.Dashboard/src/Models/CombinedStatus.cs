/*
 * Holds one immutable snapshot of the optional antivirus protection and update states, plus a flag
 * for failed license activation.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.Models
{
    public class CombinedStatus
    {
        public CombinedStatus(Maybe<AntivirusOverallStatus> overallStatus, Maybe<AntivirusUpdateStatus> updateStatus, bool licenseActivationFailed)
        {
            ProtectionStatus = overallStatus;
            UpdateStatus = updateStatus;
            LicenseActivationFailed = licenseActivationFailed;
        }

        public bool LicenseActivationFailed { get; }

        /// <summary>
        /// Holds the constructor's overallStatus argument; Maybe lets the protection state be
        /// absent instead of defaulted.
        /// </summary>
        public Maybe<AntivirusOverallStatus> ProtectionStatus { get; }

        public Maybe<AntivirusUpdateStatus> UpdateStatus { get; }
    }
}
