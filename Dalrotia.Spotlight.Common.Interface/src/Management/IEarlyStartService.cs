/*
 * Service with a synchronous Start and an int Priority; unlike its neighbours, it does not extend
 * IManagedService.
 */
namespace Dalrotia.Spotlight.Common.Interface.Management
{
    public interface IEarlyStartService
    {
        int Priority { get; }
        void Start();
    }
}
