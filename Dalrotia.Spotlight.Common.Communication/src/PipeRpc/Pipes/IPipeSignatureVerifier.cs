/*
 * Gives a yes-or-no verdict on the client at the other end of a server pipe stream.
 */
using System.IO.Pipes;

namespace Dalrotia.Spotlight.Common.Communication.PipeRpc.Pipes
{
    public interface IPipeSignatureVerifier
    {
        bool IsDalrotiaSignedClient(NamedPipeServerStream pipeStream);
    }
}
