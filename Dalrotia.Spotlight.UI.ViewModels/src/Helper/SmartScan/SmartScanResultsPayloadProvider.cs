/*
 * Builds the smart scan results JSON object in three steps. It takes one (issue type, details
 * array) payload from each injected provider and merges the arrays of providers that report the
 * same issue type. It then adds one property per issue type, named by the section name converter.
 */
using System.Linq;

using Dalrotia.Spotlight.Common.Interface.Issues;

using DryIoc;
using DryIocAttributes;
using Newtonsoft.Json.Linq;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper.SmartScan
{
    [ExportEx(typeof(ISmartScanResultsPayloadProvider))]
    internal sealed class SmartScanResultsPayloadProvider : ISmartScanResultsPayloadProvider
    {
        private readonly IIssueTypeToSectionNameConverter _converter;
        private readonly IIssueDetailsPayloadProvider[] _providers;

        public SmartScanResultsPayloadProvider(IIssueTypeToSectionNameConverter converter, IIssueDetailsPayloadProvider[] providers)
        {
            _converter = converter;
            _providers = providers;
        }

        public JObject GetPayload()
        {
            // Within a group, each details array is merged into a fresh JArray, which concatenates
            // the items. For example, two providers returning [a] and [b] for Malware give
            // "malware": [a, b].
            return _providers.Select(provider => provider.GetPayload())
                             .GroupBy(item => item.issueType)
                             .Select(
                                  group => (
                                      group.Key,
                                      group.Aggregate(new JArray(), (seed, item) => { seed.Merge(item.details); return seed; })))
.Aggregate(new JObject(), AddSection);
        }

        private JObject AddSection(JObject seed, (IssueType issueType, JArray) item)
        {
            // Grouping by issue type, together with the converter's distinct names, keeps each key
            // unique for JObject.Add, which throws on a repeated name.
            seed.Add(_converter.GetSectionName(item.issueType), item.Item2);
            return seed;
        }
    }
}
