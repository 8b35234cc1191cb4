/*
 * Carries the one flag for a boot-protect run; Force stays false unless the caller sets it.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments
{
    [Serializable]
    public class BootProtectRunArgs : DefaultArgs
    {
        public bool Force { get; set; }
    }
}
