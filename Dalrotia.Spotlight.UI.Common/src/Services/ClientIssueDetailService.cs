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
    /// <summary>
    /// Proxy for the details the service stored for the issues of the last scan.
    /// </summary>
    [ExportEx(typeof(IIssueDetailServiceClient))]
    public class ClientIssueDetailService : ClientBaseService, IIssueDetailServiceClient
    {
        public ClientIssueDetailService(IClientCommunicationService communicationService) : base(communicationService)
        {
        }

        protected override Type HostServiceType => typeof(IIssueDetailServiceHost);

        /// <summary>
        /// T is passed to SendCommand along with the response type, so the caller chooses the
        /// detail type it expects.
        /// </summary>
        public SmartScannerGetDetailsResponse<T> GetDetails<T>(SmartScannerGetDetailsArgs args) where T : class, IIssueDetail
        {
            return SendCommand<SmartScannerGetDetailsResponse<T>, T>(args, nameof(GetDetails));
        }
    }
}
