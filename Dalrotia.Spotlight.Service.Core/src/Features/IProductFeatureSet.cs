/*
 * Extends the read-only feature set with per-name Enable, Disable and Reset, and enumerates
 * feature names as strings.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Utils.Features;

namespace Dalrotia.Spotlight.Service.Core.Features
{
    public interface IProductFeatureSet : IReadOnlyProductFeatureSet, IEnumerable<string>
    {
        void Enable(string featureName);

        void Disable(string featureName);

        void Reset(string featureName);
    }
}
