/*
 * Event payload for RegionsChanged, wrapping the whole RegionList including its default.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments
{
    [Serializable]
    public sealed class VpnRegionsEventArgs : DefaultArgs
    {
        public RegionList Regions { get; set; }
    }
}
