/*
 * Serializable response that adds a method name and the flags IsNull and IsPublic to the default
 * response status.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Common.Communication.Interface
{
    [Serializable]
    public class NotImplementedResponse : DefaultResponse
    {
        public string MethodName { get; set; }

        public bool IsNull { get; set; }

        public bool IsPublic { get; set; }
    }
}
