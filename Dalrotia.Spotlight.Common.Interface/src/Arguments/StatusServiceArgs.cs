/*
 * Request to the status service naming which StatusType is wanted.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class StatusServiceArgs : DefaultArgs
    {
        public StatusType StatusType { get; set; }
    }
}
