/*
 * Marks every named feature as available by overriding FeatureSetBase, and is exported as
 * IFeatureSet.
 */
using Dalrotia.Spotlight.Common.ProductLabel.Features;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using DryIocAttributes;

namespace Dalrotia.Spotlight.ProductLabel.Dalrotia
{
    [ExportEx(typeof(IFeatureSet))]
    public class FeatureSet: FeatureSetBase
    {
        /// <summary>
        /// Returns true for any name, including null or empty, without looking it up.
        /// </summary>
        public override bool IsAvailable(string featureName) => true;
    }
}
