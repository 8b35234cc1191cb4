/*
 * Creates the client end or the host end of a pipe text stream for a given pipe name.
 */
namespace Dalrotia.Spotlight.Common.Communication.PipeRpc.Pipes
{
    public interface INamedPipeTextStreamFactory
    {
        INamedPipeClientTextStream CreateClient(string pipeName);
        INamedPipeHostTextStream CreateHost(string pipeName);
    }
}
