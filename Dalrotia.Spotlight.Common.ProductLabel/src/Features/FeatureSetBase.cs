/*
 * Lets enum values be checked by turning each one into a feature-name string for the subclass's
 * string check.
 */
using System;

namespace Dalrotia.Spotlight.Common.ProductLabel.Features
{
    public abstract class FeatureSetBase : Interfaces.IFeatureSet
    {
        public abstract bool IsAvailable(string featureName);

        public bool IsAvailable<T>(T feature) where T : Enum
        {
            return IsAvailable(GetFeatureName(feature));
        }

        protected static string GetFeatureName<T>(T feature)
        {
            // The name joins the type name and the value name; for example, value Cloud of an enum
            // named Sync gives SyncCloud.
            return $"{typeof(T).Name}{feature}";
        }
    }
}
