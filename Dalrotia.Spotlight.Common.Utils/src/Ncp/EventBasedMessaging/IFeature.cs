/*
 * Reports enablement and returns a TimeSpan limit for a given category string.
 */
using System;

namespace Dalrotia.Spotlight.Common.Utils.Ncp.EventBasedMessaging
{
    public interface IFeature
    {
        bool IsEnabled();

        TimeSpan GetCategoryLimit(string category);
    }
}
