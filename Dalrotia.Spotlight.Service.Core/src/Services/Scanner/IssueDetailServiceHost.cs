/*
 * Answers requests for issue details by reading the persistent detail storage for the requested
 * issue type. It returns them cast to the caller's detail type inside a SUCCESS response. Any
 * failure is logged and becomes a FAILED response with an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Core.Services.Scanner
{
    [ExportEx(typeof(IIssueDetailServiceHost))]
    internal class IssueDetailServiceHost : HostBaseService, IIssueDetailServiceHost
    {
        private readonly IPersistentIssueDetailStorage _storage;
        private readonly ILogger _logger = LoggerFactory.GetLogger<IssueDetailServiceHost>();

        public IssueDetailServiceHost(
            IHostCommunicationService communicationService,
            IPersistentIssueDetailStorage storage)
            : base(communicationService)
        {
            _storage = storage;
        }

        public SmartScannerGetDetailsResponse<T> GetDetails<T>(SmartScannerGetDetailsArgs args)
            where T : class, IIssueDetail
        {
            try
            {
                return new SmartScannerGetDetailsResponse<T>
                {
                    Response = EResponse.SUCCESS,
                    IssueDetails = _storage.GetDetails(args.IssueType).Cast<T>().ToList(),
                };
            }
            catch (Exception ex)
            {
                // The exception does not reach the caller; it only sees FAILED and an empty detail
                // list.
                _logger.Error(ex, "Failed to fetch the details");
                return new SmartScannerGetDetailsResponse<T>
                {
                    Response = EResponse.FAILED,
                    IssueDetails = new List<T>(),
                };
            }
        }

        /// <summary>
        /// Names the client interface that pairs with this host service.
        /// </summary>
        protected override Type ClientServiceType => typeof(IIssueDetailServiceClient);
    }
}
