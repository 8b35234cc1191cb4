/*
 * Feature model that, when applied, logs the feature name at debug level and passes that name to
 * the feature set's Disable call. ExperimentModelFactory creates it for features whose requested
 * state is Disabled.
 */
using Dalrotia.Spotlight.Service.Core.Features;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Models
{
    internal class DisabledFeatureModel : FeatureModel, IFeatureModel
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<DisabledFeatureModel>(Component.Ncp);

        public DisabledFeatureModel(string featureName, IProductFeatureSet featureSet)
            : base(featureName, featureSet)
        {
        }

        public void Apply()
        {
            _logger.Debug("Disabling feature {Name}", FeatureName);
            FeatureSet.Disable(FeatureName);
        }
    }
}
