/*
 * Serializable abstract base holding the Type, Method and Token strings that every derived message
 * inherits.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface
{
    [Serializable]
    public abstract class DefaultMessage
    {
        public string Type { get; set; }
        public string Method { get; set; }
        public string Token { get; set; }
    }
}
