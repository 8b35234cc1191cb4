/*
 * Base for backends that read from the registry whether resolving is turned on.
 */
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support
{
    public abstract class ResolverBackendBase
    {
        protected bool ResolveEnabled { get; private set; }

        private readonly IRegistry _registry;

        protected ResolverBackendBase(IRegistry registry)
        {
            _registry = registry;
        }

        protected void LoadSettings()
        {
            // A missing value counts as enabled, and any stored value other than 1 disables it.
            // Until this is called, ResolveEnabled stays false.
            ResolveEnabled = _registry.ReadInteger(ProductDefinitions.RegKey, "ResolveEnabled", 1) == 1;
        }
    }
}
