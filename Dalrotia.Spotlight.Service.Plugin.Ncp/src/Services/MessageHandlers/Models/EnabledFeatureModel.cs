/*
 * Feature model that, when applied, logs the feature name at debug level and passes that name to
 * the feature set's Enable call. ExperimentModelFactory creates it for features whose requested
 * state is Enabled.
 */
using Dalrotia.Spotlight.Service.Core.Features;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Models
{
    internal class EnabledFeatureModel : FeatureModel, IFeatureModel
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<EnabledFeatureModel>(Component.Ncp);

        public EnabledFeatureModel(string featureName, IProductFeatureSet featureSet)
            : base(featureName, featureSet)
        {
        }

        public void Apply()
        {
            _logger.Debug("Enabling feature {Name}", FeatureName);
            FeatureSet.Enable(FeatureName);
        }
    }
}
