/*
 * Managed service with a synchronous, parameterless Resume.
 */
namespace Dalrotia.Spotlight.Common.Interface.Management
{
    public interface IResumable : IManagedService
    {
        void Resume();
    }
}
