/*
 * Managed service with a synchronous, parameterless Stop.
 */
namespace Dalrotia.Spotlight.Common.Interface.Management
{
    public interface IStoppable : IManagedService
    {
        void Stop();
    }
}
