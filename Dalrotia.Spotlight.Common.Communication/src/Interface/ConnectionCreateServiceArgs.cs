/*
 * Serializable request that names a service type, an optional container registration name and the
 * client's process id.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Common.Communication.Interface
{
    [Serializable]
    public class ConnectionCreateServiceArgs : DefaultArgs
    {
        public string ServiceType { get; set; }

        public string ServiceRegistrationName { get; set; }

        public int ClientProcessId { get; set; }
    }
}
