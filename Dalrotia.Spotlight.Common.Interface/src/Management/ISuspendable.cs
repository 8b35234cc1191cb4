/*
 * Managed service with a synchronous Suspend; IResumable declares Resume.
 */
namespace Dalrotia.Spotlight.Common.Interface.Management
{
    public interface ISuspendable : IManagedService
    {
        void Suspend();
    }
}
