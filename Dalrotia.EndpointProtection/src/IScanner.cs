/*
 * Declares a scanner contract marked SupportMultipleInstances. A scan starts from predefined scans
 * plus paths, optionally with a ScanConfiguration, and is then steered with Stop, Pause and Resume
 * while sessions are queried. Progress and results arrive through events, each marked
 * Events(EventsOrder.OperationAfterEvents).
 */
using System;
using System.Collections.Generic;
using Dalrotia.EndpointProtection;
using MessageRpc.Net;

namespace Dalrotia.EndpointProtection
{
    [SupportMultipleInstances]
    public interface IScanner
    {
        void Start(List<PredefinedScans> predefinedScans, List<string> paths);

        /// <summary>
        /// Same inputs as Start plus an explicit ScanConfiguration; DefaultConfiguration supplies a
        /// starting point.
        /// </summary>
        void StartCustomized(List<PredefinedScans> predefinedScans, List<string> paths,
            ScanConfiguration scanConfiguration);

        void Stop();

        void Pause();

        void Resume();

        List<ScanSessionInfo> GetOpenScanSessions();

        ScanSessionInfo GetCurrentScanSession();

        ScanConfiguration DefaultConfiguration
        {
            get;
        }

        [Events(EventsOrder.OperationAfterEvents)]
        event EventHandler<ScanStatus> StatusChanged;

        /// <summary>
        /// Carries the total file count as an unsigned 64-bit value.
        /// </summary>
        [Events(EventsOrder.OperationAfterEvents)]
        event EventHandler<UInt64> TotalAmountOfFilesToBeScannedCalculated;

        [Events(EventsOrder.OperationAfterEvents)]
        event EventHandler<String> CurrentScannedFileChanged;

        [Events(EventsOrder.OperationAfterEvents)]
        event EventHandler<FileItem> FileScanFinished;

        [Events(EventsOrder.OperationAfterEvents)]
        event EventHandler<MalwareItem> MalwareFound;

        [Events(EventsOrder.OperationAfterEvents)]
        event EventHandler<RemediationItem> RemediationFinished;

        [Events(EventsOrder.OperationAfterEvents)]
        event EventHandler<ScanStatistic> ScanSessionFinished;
    }
}
