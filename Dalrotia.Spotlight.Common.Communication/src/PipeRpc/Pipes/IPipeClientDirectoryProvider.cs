/*
 * Supplies one directory path through its single read-only property.
 */
namespace Dalrotia.Spotlight.Common.Communication.PipeRpc.Pipes
{
    public interface IPipeClientDirectoryProvider
    {
        string TrustedClientDirectory { get; }
    }
}
