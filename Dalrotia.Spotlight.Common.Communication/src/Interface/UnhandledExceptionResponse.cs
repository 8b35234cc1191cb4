/*
 * Serializable response that adds a text message to the default response status.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Common.Communication.Interface
{
    [Serializable]
    public class UnhandledExceptionResponse : DefaultResponse
    {
        public string Message { get; set; }
    }
}
