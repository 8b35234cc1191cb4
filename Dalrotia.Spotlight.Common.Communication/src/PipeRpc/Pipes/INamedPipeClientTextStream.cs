/*
 * Client end of a pipe text stream; Connect takes a timeout and reports success as a bool.
 */
using System;

namespace Dalrotia.Spotlight.Common.Communication.PipeRpc.Pipes
{
    public interface INamedPipeClientTextStream : INamedPipeTextStream
    {
        bool Connect(TimeSpan timeout);
    }
}
