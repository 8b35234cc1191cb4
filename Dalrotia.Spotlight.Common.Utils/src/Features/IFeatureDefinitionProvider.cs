using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Utils.Features
{
    /// <summary>
    /// Provides the feature definitions used by the service.
    /// </summary>
    public interface IFeatureDefinitionProvider
    {
        /// <summary>
        /// Returns all feature definitions.
        /// </summary>
        IEnumerable<FeatureDefinition> GetFeatures();
    }
}
