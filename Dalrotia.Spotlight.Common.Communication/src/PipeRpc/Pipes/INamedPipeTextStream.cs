/*
 * Line-based text stream over a named pipe, shared by the client and host ends. It reads and
 * writes whole lines asynchronously with cancellation and can wait for pending output to drain.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Common.Communication.PipeRpc.Pipes
{
    public interface INamedPipeTextStream : IDisposable
    {
        string PipeName { get; }
        bool IsConnected { get; }

        Task<string> ReadLineAsync(CancellationToken cancellationToken);

        Task WriteLineAsync(string message, CancellationToken cancellationToken);
        void WaitForPipeDrain();
    }
}
