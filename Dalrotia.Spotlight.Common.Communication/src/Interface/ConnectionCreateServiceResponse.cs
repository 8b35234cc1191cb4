/*
 * Serializable reply to a service creation request that adds the pipe name of the started service.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Common.Communication.Interface
{
    [Serializable]
    public class ConnectionCreateServiceResponse : DefaultResponse
    {
        public string PipeName { get; set; }
    }
}
