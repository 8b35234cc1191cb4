/*
 * Runs scans: callers fetch a default ScanConfiguration, pass it with predefined scans and paths
 * to StartCustomized, then follow progress through events. The events carry status, the total file
 * count, the current file, each finished file or remediation, and the final statistics.
 */
using System;
using System.Collections.Generic;
using Dalrotia.EndpointProtection;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Interfaces
{
    public interface IScannerApi : IDisposable
    {
        event EventHandler<ScanStatus> StatusChanged;
        event EventHandler<ulong> TotalAmountOfFilesToBeScannedCalculated;
        event EventHandler<string> CurrentScannedFileChanged;
        event EventHandler<FileItem> FileScanFinished;
        event EventHandler<RemediationItem> RemediationFinished;
        event EventHandler<ScanStatistic> ScanSessionFinished;

        Result<ScanConfiguration, EpSdkError> GetDefaultConfiguration();
        Result<bool, EpSdkError> StartCustomized(List<PredefinedScans> predefinedScans, List<string> paths, ScanConfiguration scanConfiguration);
        Result<bool, EpSdkError> Stop();
    }
}
