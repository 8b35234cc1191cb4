/*
 * Asks to restore the security protocols configuration, forcing it when Force is true.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class SecurityProtocolsRestoreConfigurationArgs : DefaultArgs
    {
        public bool Force { get; set; }
    }
}
