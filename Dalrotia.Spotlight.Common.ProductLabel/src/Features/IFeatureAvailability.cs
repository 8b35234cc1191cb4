/*
 * Reports whether a Feature is enabled, with an Updated event for listeners.
 */
using System;

namespace Dalrotia.Spotlight.Common.ProductLabel.Features
{
    public interface IFeatureAvailability
    {
        event EventHandler Updated;
        bool IsEnabled(Feature feature);
    }
}
