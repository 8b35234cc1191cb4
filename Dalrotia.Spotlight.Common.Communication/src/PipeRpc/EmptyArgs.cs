/*
 * Message type with no members of its own, used where no arguments are sent.
 */
using System;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Utils;

namespace Dalrotia.Spotlight.Common.Communication.PipeRpc
{
    [Serializable]
    public class EmptyArgs : DefaultMessage
    {
        public EmptyArgs() { }
    }
}
