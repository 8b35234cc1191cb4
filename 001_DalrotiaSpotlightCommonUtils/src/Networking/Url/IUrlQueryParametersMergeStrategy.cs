using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Utils.Networking.Url
{
    public interface IUrlQueryParametersMergeStrategy
    {
        /// <summary>
        /// Parameters are tuples rather than a dictionary, so duplicate keys stay representable.
        /// </summary>
        IEnumerable<(string key, string value)> Merge(ICollection<(string key, string value)> baseParameters,
            IEnumerable<(string key, string value)> additionalParameters);
    }
}
