/*
 * Managed service with a synchronous Start, unlike IAsyncStartable.
 */
namespace Dalrotia.Spotlight.Common.Interface.Management
{
    public interface IStartable : IManagedService
    {
        void Start();
    }
}
