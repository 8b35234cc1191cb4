/*
 * Carries any EventArgs as a message; the generic subclass sets the payload from a typed
 * constructor argument.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public abstract class ArgsMessage : DefaultArgs
    {
        public EventArgs Args { get; set; }
    }

    [Serializable]
    public class ArgsMessage<T> : ArgsMessage where T : EventArgs
    {
        public ArgsMessage(T args)
        {
            Args = args;
        }
    }
}
