using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Utils.Features
{
    /// <summary>
    /// The names of the enabled features.
    /// </summary>
    public interface IReadOnlyProductFeatureSet : IEnumerable<string>
    {
        /// <summary>
        /// Null for a feature nobody defines.
        /// </summary>
        bool? Contains(string featureName);
    }
}
