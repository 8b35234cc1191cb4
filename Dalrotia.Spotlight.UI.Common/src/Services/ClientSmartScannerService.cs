/*
 * Controls smart scans on the host from the UI. It starts and cancels scans, starts resolving
 * issues, fetches issue details and lists the supported issue types. Each method sends its command
 * under its own name, with or without an argument object, and returns the host's response. The
 * scan and resolve progress arrive through the events declared here, apart from these request and
 * response calls.
 */
using System;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;

namespace Dalrotia.Spotlight.UI.Common.Services
{
    [ExportEx(typeof(ISmartScannerServiceClient))]
    public class ClientSmartScannerService : ClientBaseService, ISmartScannerServiceClient
    {
        public ClientSmartScannerService(IClientCommunicationService communicationService) : base(communicationService)
        {
        }

        /// <summary>
        /// Ties this client to the host-side smart scanner interface.
        /// </summary>
        protected override Type HostServiceType => typeof(ISmartScannerServiceHost);
        
        public event EventHandler<DefaultArgs> ScanStarted;
        public event EventHandler<SmartScannerScanProgressArgs> ScanProgressChanged;
        public event EventHandler<SmartScannerScanStepFinishedArgs> ScanStepFinished;
        public event EventHandler<SmartScannerScanFinishedArgs> ScanFinished;
        
        public event EventHandler<SmartScannerResolveProgressArgs> ResolveProgressChanged;
        public event EventHandler<SmartScannerResolveFinishedArgs> ResolveFinished;

        public event EventHandler<DefaultArgs> SupportedIssueTypesChanged;

        public DefaultResponse CancelScan()
        {
            // Sends no arguments, so whatever scan is running on the host is the one asked to
            // stop.
            return SendCommand<DefaultResponse>(nameof(CancelScan));
        }

        /// <summary>
        /// The constraint allows only reference types that implement IIssueDetail, so a wrong
        /// detail type fails at compile time, and T is passed to SendCommand as a second type
        /// argument.
        /// </summary>
        public SmartScannerGetDetailsResponse<T> GetDetails<T>(SmartScannerGetDetailsArgs args) where T : class, IIssueDetail
        {
            return SendCommand<SmartScannerGetDetailsResponse<T>, T>(args, nameof(GetDetails));
        }

        public DefaultResponse StartResolve(SmartScannerStartResolveArgs args)
        {
            // Only starts the resolve, and the returned response reports whether it began, not its
            // result.
            return SendCommand<DefaultResponse>(args, nameof(StartResolve));
        }

        public SupportedIssueTypesResponse GetSupportedIssueTypes()
        {
            return SendCommand<SupportedIssueTypesResponse>(nameof(GetSupportedIssueTypes));
        }

        public DefaultResponse StartScan(SmartScannerStartScanArgs args)
        {
            // Only starts the scan, and the DefaultResponse covers the start request, not the
            // scan's outcome.
            return SendCommand<DefaultResponse>(args, nameof(StartScan));
        }
    }
}
