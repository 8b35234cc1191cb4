/*
 * Merges extra query parameters into a copy of the base list by appending each one in order, with
 * a single exception for the source=ncp pair.
 */
using System;
using System.Collections.Generic;

using Dalrotia.Functional;

using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Networking.Url
{
    [ExportEx(typeof(IUrlQueryParametersMergeStrategy))]
    public class UrlSourceNcpMergeStrategy : IUrlQueryParametersMergeStrategy
    {
        public IEnumerable<(string Key, string Value)> Merge(
            ICollection<(string Key, string Value)> baseParameters,
            IEnumerable<(string Key, string Value)> additionalParameters)
        {
            var list = new List<(string Key, string Value)>(baseParameters);

            foreach (var parameter in additionalParameters)
            {
                var matchingParameter = list.LastOrNone(entry => entry.Key.Equals(parameter.Key, StringComparison.OrdinalIgnoreCase));

                // A parameter is skipped only when some entry already has its key (compared
                // case-insensitively) and the incoming pair is source=ncp, whatever the existing
                // value. For example, a base Source=web keeps Source=web alone, while a base
                // without source gets source=ncp appended. Other keys are appended even when
                // duplicated.
                if (matchingParameter.Match(_ => ShouldSkip(parameter), () => false))
                    continue;

                list.Add(parameter);
            }

            return list;
        }

        private static bool ShouldSkip((string Key, string Value) parameter)
        {
            return parameter.Key.Equals("source", StringComparison.OrdinalIgnoreCase) &&
                   parameter.Value.Equals("ncp", StringComparison.OrdinalIgnoreCase);
        }
    }
}
