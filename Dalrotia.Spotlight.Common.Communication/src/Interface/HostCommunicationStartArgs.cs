/*
 * Serializable settings for starting host communication: the pipe name, the service object and
 * type that answer on it, and whether several clients may connect.
 */
using System;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Common.Communication.Interface
{
    [Serializable]
    public class HostCommunicationStartArgs : DefaultArgs
    {
        public string PipeName { get; set; }

        public Type ParentType { get; set; }

        public HostBaseService ParentObject { get; set; }

        public bool AllowMultipleClients { get; set; }
    }
}
