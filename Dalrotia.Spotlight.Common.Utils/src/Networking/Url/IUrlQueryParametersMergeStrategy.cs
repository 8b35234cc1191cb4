/*
 * Combines base query parameters with additional ones into one key/value sequence; how duplicate
 * keys are resolved is left to the implementation.
 */
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Utils.Networking.Url
{
    public interface IUrlQueryParametersMergeStrategy
    {
        IEnumerable<(string Key, string Value)> Merge(ICollection<(string Key, string Value)> baseParameters,
            IEnumerable<(string Key, string Value)> additionalParameters);
    }
}
