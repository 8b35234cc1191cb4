/*
 * Checks whether a named pipe exists and waits, with a timeout and cancellation, for it to be
 * ready. ClientConnectionService relies on this wait.
 */
using System;
using System.Threading;

namespace Dalrotia.Spotlight.Common.Communication.PipeRpc.Pipes
{
    public interface IPipeMonitor
    {
        bool PipeExists(string pipeName);
        bool WaitPipeReady(string pipeName, TimeSpan timeout, CancellationToken token);
    }
}
