using System;
using System.Collections.Generic;
using MessageRpc.Net;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// On-demand scanner of the endpoint protection service.
    /// Each member is one call to the service, sent through the messenger (an EppClient, or a
    /// MessageRecorder for elevated calls).
    /// </summary>
    public class Scanner : Proxy<IScanner>, IScanner
    {
        public Scanner(IMessenger messenger) : base(messenger)
        {
        }

        public void Start(List<PredefinedScans> predefinedScans, List<string> paths) => Call(nameof(Start), predefinedScans, paths);
        public void StartCustomized(List<PredefinedScans> predefinedScans, List<string> paths, ScanConfiguration scanConfiguration) => Call(nameof(StartCustomized), predefinedScans, paths, scanConfiguration);
        public void Stop() => Call(nameof(Stop));
        public void Pause() => Call(nameof(Pause));
        public void Resume() => Call(nameof(Resume));
        public List<ScanSessionInfo> GetOpenScanSessions() => Call<List<ScanSessionInfo>>(nameof(GetOpenScanSessions));
        public ScanSessionInfo GetCurrentScanSession() => Call<ScanSessionInfo>(nameof(GetCurrentScanSession));
        public ScanConfiguration DefaultConfiguration => Get<ScanConfiguration>(nameof(DefaultConfiguration));
        public event EventHandler<ScanStatus> StatusChanged { add => Subscribe(nameof(StatusChanged), value); remove => Unsubscribe(nameof(StatusChanged), value); }
        public event EventHandler<UInt64> TotalAmountOfFilesToBeScannedCalculated { add => Subscribe(nameof(TotalAmountOfFilesToBeScannedCalculated), value); remove => Unsubscribe(nameof(TotalAmountOfFilesToBeScannedCalculated), value); }
        public event EventHandler<String> CurrentScannedFileChanged { add => Subscribe(nameof(CurrentScannedFileChanged), value); remove => Unsubscribe(nameof(CurrentScannedFileChanged), value); }
        public event EventHandler<FileItem> FileScanFinished { add => Subscribe(nameof(FileScanFinished), value); remove => Unsubscribe(nameof(FileScanFinished), value); }
        public event EventHandler<MalwareItem> MalwareFound { add => Subscribe(nameof(MalwareFound), value); remove => Unsubscribe(nameof(MalwareFound), value); }
        public event EventHandler<RemediationItem> RemediationFinished { add => Subscribe(nameof(RemediationFinished), value); remove => Unsubscribe(nameof(RemediationFinished), value); }
        public event EventHandler<ScanStatistic> ScanSessionFinished { add => Subscribe(nameof(ScanSessionFinished), value); remove => Unsubscribe(nameof(ScanSessionFinished), value); }
    }
}
