/*
 * Shared base for the three feature models, holding the guarded feature name and feature set they
 * use; each subclass supplies IFeatureModel.Apply itself.
 */
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Service.Core.Features;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Models
{
    internal abstract class FeatureModel
    {
        protected string FeatureName { get; }
        protected IProductFeatureSet FeatureSet { get; }

        protected FeatureModel(string featureName, IProductFeatureSet featureSet)
        {
            FeatureName = featureName.NotNullOrWhitespace();
            FeatureSet = featureSet.NotNull();
        }
    }
}
