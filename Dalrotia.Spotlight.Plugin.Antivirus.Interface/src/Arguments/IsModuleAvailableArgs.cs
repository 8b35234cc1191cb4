/*
 * Serializable argument naming the AntivirusModule whose availability is being queried.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments
{
    [Serializable]
    public class IsModuleAvailableArgs : DefaultArgs
    {
        public AntivirusModule Module { get; set; }
    }
}
