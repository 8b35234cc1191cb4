/*
 * Contract for starting, polling and stopping antivirus scans. StopScan takes the same
 * AntivirusScanArgs as StartScan, while polling uses its own AntivirusScanStatusArgs. Progress and
 * completion are pushed through the two events.
 */
using System;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services
{
    public interface IAntivirusScannerServiceBase
    {
        StartScanResponse StartScan(AntivirusScanArgs args);

        ScanStatusResponse GetScanStatus(AntivirusScanStatusArgs args);

        DefaultResponse StopScan(AntivirusScanArgs args);

        event EventHandler<AntivirusScanProgressEventArgs> ScanProgressChanged;
        
        event EventHandler<AntivirusScanFinishedEventArgs> ScanFinished;
    }
}
