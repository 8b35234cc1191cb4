/*
 * Starts, stops and queries antivirus scans.
 */
using System;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    public interface IAntivirusScanner
    {
        event EventHandler<AntivirusScanProgressEventArgs> ScanProgress;
        event EventHandler<AntivirusScanFinishedEventArgs> ScanFinished;
        /// <summary>
        /// StartScan returns a string synchronously. Progress and completion arrive later through
        /// the two events, so subscribe before starting.
        /// </summary>
        string StartScan(AntivirusScanArgs args);
        bool StopScan(AntivirusScanArgs args);
        ScanStatusResponse GetScanStatus(AntivirusScanStatusArgs args);
    }
}
