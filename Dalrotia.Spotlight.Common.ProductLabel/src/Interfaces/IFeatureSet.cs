/*
 * Checks feature availability either by name or by any enum value.
 */
using System;

namespace Dalrotia.Spotlight.Common.ProductLabel.Interfaces
{
    public interface IFeatureSet
    {
        bool IsAvailable(string featureName);

        bool IsAvailable<T>(T feature) where T : Enum;
    }
}
