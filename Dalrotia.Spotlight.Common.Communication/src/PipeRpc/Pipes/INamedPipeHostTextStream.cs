/*
 * Server end of a pipe text stream: it waits for a client, disconnects it, and exposes the
 * caller's process and session ids along with a signature check.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Common.Communication.PipeRpc.Pipes
{
    public interface INamedPipeHostTextStream : INamedPipeTextStream
    {
        Task WaitForConnectionAsync(CancellationToken cancellationToken);
        void Disconnect();

        bool IsSignatureValid();
        uint CallerProcessId { get; }
        uint CallerSessionId { get; }
        bool TryCaptureCaller();
    }
}
