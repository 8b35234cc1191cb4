/*
 * Feature model that, when applied, logs the feature name at debug level and passes that name to
 * the feature set's Reset call. ExperimentModelFactory creates it for features whose requested
 * state is Default.
 */
using Dalrotia.Spotlight.Service.Core.Features;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Models
{
    internal class DefaultedFeatureModel : FeatureModel, IFeatureModel
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<DefaultedFeatureModel>(Component.Ncp);

        public DefaultedFeatureModel(string featureName, IProductFeatureSet featureSet)
            : base(featureName, featureSet)
        {
        }

        public void Apply()
        {
            _logger.Debug("Resetting feature {Name}", FeatureName);
            FeatureSet.Reset(FeatureName);
        }
    }
}
