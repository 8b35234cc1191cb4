/*
 * Clears stored staging state through one call with no parameters.
 */
namespace Dalrotia.Spotlight.Service.Core.Staging
{
    interface IStateStorageCleanup
    {
        void Clear();
    }
}
