using System;


namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models
{
    /// <summary>
    /// A currently running scan
    /// </summary>
    public interface IRunningScan : IScanSessionState, IDisposable
    {
        /// <summary>
        /// Cancel the scan
        /// </summary>
        void Stop();

        /// <summary>
        /// Provides the currenty running scan progress
        /// </summary>
        System.IObservable<ScanProgressDto> ProgressFeed { get; }
    }
}
