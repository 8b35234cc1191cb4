/*
 * Supplies the outdated-software issue type paired with a JSON array of its details. GetPayload
 * fetches the details for that type from the issue detail service and maps each one to a JSON
 * object with snake_case keys. On a non-success response it logs an error and returns the type
 * with an empty array, instead of failing.
 */
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.IssueDetails
{
    [ExportEx(typeof(IIssueDetailsPayloadProvider))]
    internal sealed class OutdatedSoftwarePayloadProvider : IIssueDetailsPayloadProvider
    {
        private const IssueType OutdatedSoftwareIssueType = IssueType.OutdatedSoftware;

        private readonly IIssueDetailServiceClient _issueDetailService;

        private readonly ILogger _logger = LoggerFactory.GetLogger<OutdatedSoftwarePayloadProvider>(Component.UserInterface);

        public OutdatedSoftwarePayloadProvider(IIssueDetailServiceClient issueDetailService)
        {
            _issueDetailService = issueDetailService;
        }

        public (IssueType, JArray) GetPayload()
        {
            return (OutdatedSoftwareIssueType, ConvertToJson(FetchDetails(OutdatedSoftwareIssueType)));
        }

        private static JArray ConvertToJson(IEnumerable<OutdatedSoftwareIssueDetail> issueDetails)
        {
            // Aggregate folds every detail into one shared JArray in the order the service
            // returned them; no details gives an empty array.
            return issueDetails.Aggregate(
                new JArray(),
                (seed, issueDetail) =>
                {
                    seed.Add(ConvertToJson(issueDetail));
                    return seed;
                });
        }

        /// <summary>
        /// State and UpdateSeverity are written as their enum member names through ToString. The
        /// icon bytes become Base64 when present; otherwise the value is a null string.
        /// </summary>
        private static JObject ConvertToJson(OutdatedSoftwareIssueDetail issueDetail) => new JObject
        {
            { "id", issueDetail.Id },
            { "state", issueDetail.State.ToString() },
            { "display_name", issueDetail.DisplayName },
            { "icon", issueDetail.Icon.MatchOrDefault(Convert.ToBase64String, default(string)) },
            { "current_version", issueDetail.CurrentVersion },
            { "new_version", issueDetail.NewVersion },
            { "update_severity", issueDetail.UpdateSeverity.ToString() }
        };

        /// <summary>
        /// The response code is checked before IssueDetails is read. Any result other than SUCCESS
        /// is logged with its code and treated as having no details.
        /// </summary>
        private IEnumerable<OutdatedSoftwareIssueDetail> FetchDetails(IssueType issueType)
        {
            var fetchDetailsResponse = _issueDetailService.GetDetails<OutdatedSoftwareIssueDetail>(
                new Spotlight.Common.Interface.Arguments.SmartScannerGetDetailsArgs
                {
                    IssueType = issueType
                });

            if (fetchDetailsResponse.Response == Spotlight.Common.Interface.Response.EResponse.SUCCESS)
            {
                return fetchDetailsResponse.IssueDetails;
            }
            else
            {
                _logger.Error(
                    "Unexpected response when fetching outdated software issue details, response: {Response}",
                    fetchDetailsResponse.Response);

                return Enumerable.Empty<OutdatedSoftwareIssueDetail>();
            }
        }
    }
}
