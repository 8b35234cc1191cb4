/*
 * Event payload for SelectedRegionChanged, carrying only the selected region's identifier string.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments
{
    [Serializable]
    public sealed class VpnSelectedRegionEventArgs : DefaultArgs
    {
        public string Id { get; set; }
    }
}
