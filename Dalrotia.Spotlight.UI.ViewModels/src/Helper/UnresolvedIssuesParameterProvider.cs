/*
 * Builds the "issues" and "issues_count" URL query parameters from scan findings. The findings
 * depend on the URL source: the in-progress screen gets a fixed pair, a listed group of sources
 * gets none, and every other source gets the list last stored by Set. Each finding becomes an
 * "id:value" pair, where the id comes from its issue type and the value is its severity or its
 * count. Pairs are joined with commas, and findings whose issue type has no feature id are dropped
 * from both parameters. Stored findings only appear after Set has been called; before that the
 * stored list is empty.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Networking.Url;
using Dalrotia.Spotlight.UI.Common.Url;
using DryIocAttributes;
using Serilog;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    [ExportEx(typeof(IUnresolvedIssuesParameterProvider))]
    [ExportEx(typeof(IHighlightedSmartScanFindings))]
    public class UnresolvedIssuesParameterProvider : IUnresolvedIssuesParameterProvider, IHighlightedSmartScanFindings
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger(typeof(UnresolvedIssuesParameterProvider));
        /// <summary>
        /// Starts empty, so sources that fall to the default case get empty parameters until Set is
        /// called. Set replaces the whole list rather than adding to it.
        /// </summary>
        private IReadOnlyList<Finding> _smartScanFindings = new List<Finding>();

        /// <summary>
        /// Both parameters are always added, even when there are no findings; in that case each
        /// value is an empty string.
        /// </summary>
        public IReadOnlyQueryParameterCollection Get(UrlSource source)
        {
            IReadOnlyCollection<Finding> findings = GetFindings(source);
            var parameters = new QueryParameterCollection();

            parameters.Add(("issues", GetSeverityParameter(findings)));
            parameters.Add(("issues_count", GetCountParameter(findings)));

            return parameters;
        }

        /// <summary>
        /// Findings with Severity.Empty are dropped here and never reach the URL. ToList takes a
        /// snapshot, so later changes to the caller's sequence do not alter what Get returns.
        /// </summary>
        public void Set(IEnumerable<Finding> findings) => _smartScanFindings = Dalrotia.Common.Guards.Guard.NotNull(findings, nameof(findings))
            .Where(finding => finding.Severity != Severity.Empty)
            .ToList();

        private IReadOnlyCollection<Finding> GetFindings(UrlSource source)
        {
            switch (source)
            {
                case UrlSource.InProgressScreen:
                    // Fixed findings give, for example, issues
                    // "fid_junk_files:warning,fid_startup:warning" and issues_count
                    // "fid_junk_files:18446744073709551615,fid_startup:18446744073709551615". They
                    // do not depend on anything passed to Set.
                    return new[]
                    {
                        new Finding(IssueType.JunkFiles, 0, Severity.Warning, ulong.MaxValue),
                        new Finding(IssueType.StartupIssues, 0, Severity.Warning, ulong.MaxValue),
                    };
                case UrlSource.Registration:
                case UrlSource.Welcome:
                case UrlSource.None:
                case UrlSource.MyPlan:
                case UrlSource.Onboarding:
                case UrlSource.GeneralSettings:
                case UrlSource.Deprecated:
                    // These sources send no findings, so both parameter values are empty strings.
                    return Array.Empty<Finding>();
                default:
                    // Any source not named above, including ones added to the enum later, uses the
                    // stored findings.
                    return _smartScanFindings;
            }
        }

        private string GetSeverityParameter(IEnumerable<Finding> findings)
        {
            string issues = GetParameter(findings, finding => GetUrlSeverity(finding.Severity));
            _logger.Information("severity url parameter: {Parameter}", issues);
            return issues;
        }

        private string GetCountParameter(IEnumerable<Finding> findings)
        {
            string issuesCount = GetParameter(findings, finding => finding.Value.ToString());
            _logger.Information("issues count url parameter: {Parameter}", issuesCount);
            return issuesCount;
        }

        private string GetParameter(IEnumerable<Finding> findings, Func<Finding, string> selector)
        {
            // Each finding becomes a Maybe holding its "id:value" text, and GetItemsWithValue
            // keeps only those that hold a value. A finding whose issue type has no feature id is
            // therefore dropped here, and the selector is never run for it.
            IEnumerable<string> values = findings
                .Select(finding => GetFeatureIdForIssueType(finding.IssueType)
                                          .Select(id => $"{id}:{selector(finding)}"))
                .GetItemsWithValue();

            // For a Critical Malware finding with value 3 and a Warning JunkFiles finding with
            // value 12, the two parameters become "fid_viruses:critical,fid_junk_files:warning"
            // and "fid_viruses:3,fid_junk_files:12".
            return string.Join(",", values);
        }

        /// <summary>
        /// The URL value is the enum member's name in lower case, so renaming Warning or Critical
        /// would change what is sent. Any other severity is logged as an error and sent as
        /// "warning".
        /// </summary>
        private string GetUrlSeverity(Severity severity)
        {
            switch (severity)
            {
                case Severity.Warning:
                    return nameof(Severity.Warning).ToLowerInvariant();
                case Severity.Critical:
                    return nameof(Severity.Critical).ToLowerInvariant();
                default:
                    _logger.Error("Unexpected Severity for plans page url");
                    return nameof(Severity.Warning).ToLowerInvariant();
            }
        }

        /// <summary>
        /// The returned ids are the keys used in both URL parameters. An issue type without a case
        /// here is logged as a warning and left out of the URL entirely.
        /// </summary>
        private Maybe<string> GetFeatureIdForIssueType(IssueType issueType)
        {
            switch (issueType)
            {
                case IssueType.BrowserCookies:
                    return Maybe.Some("fid_browser_issues");
                case IssueType.JunkFiles:
                    return Maybe.Some("fid_junk_files");
                case IssueType.Malware:
                    return Maybe.Some("fid_viruses");
                case IssueType.OutdatedSoftware:
                    return Maybe.Some("fid_outdated_software");
                case IssueType.PrivacySettings:
                    return Maybe.Some("fid_privacy_settings");
                case IssueType.RegistryIssues:
                    return Maybe.Some("fid_registry_issues");
                case IssueType.StartupIssues:
                    return Maybe.Some("fid_startup");
                case IssueType.UnsecureWifi:
                    return Maybe.Some("fid_network_threats");
                case IssueType.BrowserCredentials:
                    return Maybe.Some("fid_weak_passwords");
                case IssueType.IdentityAssistantInactive:
                    return Maybe.Some("fid_breach_monitor");
                case IssueType.DalrotiaFirewallDisabled:
                    return Maybe.Some("fid_firewall_protection");
                default:
                    _logger.Warning("Unknown IssueType: {IssueType}", issueType);
                    return Maybe.None;
            }
        }
    }
}
