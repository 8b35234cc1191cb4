/*
 * Client-side proxy for scanning, exported under IAntivirusScannerServiceClient with
 * IAntivirusScannerServiceHost as its host contract type. The start, stop and status calls each
 * forward their args plus a command name to the inherited SendCommand.
 */
using System;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Services
{
    [ExportEx(typeof(IAntivirusScannerServiceClient))]
    public class AntivirusScannerServiceClient : ClientBaseService, IAntivirusScannerServiceClient
    {
        public AntivirusScannerServiceClient(IClientCommunicationService communicationService)
            : base(communicationService)
        {
        }

        protected override Type HostServiceType { get; } = typeof(IAntivirusScannerServiceHost);

        #region IAntivirusScannerServiceClient members

        public event EventHandler<AntivirusScanProgressEventArgs> ScanProgressChanged;

        /// <summary>
        /// ScanInformation subscribes to this event by its string name "ScanFinished" through
        /// Observable.FromEventPattern. Renaming the event therefore breaks that subscription at
        /// run time rather than at compile time.
        /// </summary>
        public event EventHandler<AntivirusScanFinishedEventArgs> ScanFinished;

        public StartScanResponse StartScan(AntivirusScanArgs args)
        {
            return SendCommand<StartScanResponse>(args, "StartScan");
        }

        /// <summary>
        /// Takes the same AntivirusScanArgs type as StartScan but returns only a DefaultResponse
        /// instead of a StartScanResponse.
        /// </summary>
        public DefaultResponse StopScan(AntivirusScanArgs args)
        {
            return SendCommand<DefaultResponse>(args, "StopScan");
        }

        public ScanStatusResponse GetScanStatus(AntivirusScanStatusArgs args)
        {
            return SendCommand<ScanStatusResponse>(args, "GetScanStatus");
        }

        #endregion
    }
}
