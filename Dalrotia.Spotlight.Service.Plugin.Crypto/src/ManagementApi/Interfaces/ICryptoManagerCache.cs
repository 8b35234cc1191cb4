/*
 * Caches adapter support and registration state; IsRegistered returns a Maybe, so a missing cached
 * value can be told apart from false.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Service.Plugin.Crypto.GPU;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces
{
    public interface ICryptoManagerCache
    {
        bool GetSupported(IGpuAdapter adapter);
        Maybe<bool> IsRegistered();
        void UpdateRegistered(bool value);
    }
}
