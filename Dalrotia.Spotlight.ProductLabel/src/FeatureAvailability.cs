/*
 * Reports every feature as enabled and is exported as the IFeatureAvailability implementation.
 */
using System;
using Dalrotia.Spotlight.Common.ProductLabel.Features;
using DryIocAttributes;

namespace Dalrotia.Spotlight.ProductLabel.Dalrotia
{
    [ExportEx(typeof(IFeatureAvailability))]
    public class FeatureAvailability: IFeatureAvailability
    {
        public event EventHandler Updated;

        /// <summary>
        /// Answers true for any feature value, so no feature is ever disabled.
        /// </summary>
        public bool IsEnabled(Feature feature) => true;
    }
}
