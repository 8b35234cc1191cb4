/*
 * Application categories; Other, Unknown and MobileApp are implicitly 2, 3 and 4.
 */
using System;

namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Common
{
    [Serializable]
    public enum AppCategory
    {
        System = 0,
        User = 1,
        Other,
        Unknown,
        MobileApp
    }
}
