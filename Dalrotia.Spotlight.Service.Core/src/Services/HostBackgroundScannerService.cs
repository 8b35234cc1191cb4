/*
 * Exposes the background scanner's results to host callers. ClearResults forwards to the scanner,
 * and GetFindings reshapes its findings into a response; both report EResponse.Success.
 */
using System;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using System.Linq;

namespace Dalrotia.Spotlight.Service.Core.Services
{
    [ExportEx(typeof(IBackgroundScannerServiceHost))]
    [ExportEx(typeof(IBackgroundScannerServiceBase))]
    public class HostBackgroundScannerService : HostBaseService, IBackgroundScannerServiceHost
    {
        public HostBackgroundScannerService(
            IHostCommunicationService communicationService,
            IBackgroundScanner backgroundScanner
            ) : base(communicationService)
        {
            _backgroundScanner = backgroundScanner;
        }

        /// <summary>
        /// Reports Success without checking anything, since ClearScanResults returns no result; an
        /// exception from it propagates to the caller.
        /// </summary>
        public DefaultResponse ClearResults()
        {
            _backgroundScanner.ClearScanResults();

            return new DefaultResponse()
            { 
                Response = EResponse.Success
            };
        }

        public BackgroundScannerGetFindingsResponse GetFindings()
        {
            var response = new BackgroundScannerGetFindingsResponse();

            var getFindingsResult = _backgroundScanner.GetFindings();

            // Each inner group becomes a list, but the outer Select is deferred. Those lists are
            // therefore built when Findings is enumerated, and built again on each enumeration.
            response.Findings = getFindingsResult.Select(x => x.ToList());
            response.Response = EResponse.Success;

            return response;
        }

        protected override Type ClientServiceType => typeof(IBackgroundScannerServiceClient);

        private readonly IBackgroundScanner _backgroundScanner;
    }
}
