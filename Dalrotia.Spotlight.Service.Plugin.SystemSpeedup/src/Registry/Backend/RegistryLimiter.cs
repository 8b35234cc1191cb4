/*
 * A limiter that imposes no limit. Init and Update ignore their input, ExceedsLimit always answers
 * false, every scanned item is shown, and any item whose status is not Succeeded may be resolved.
 */
using System.ComponentModel.Composition;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Junk;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Registry.Backend
{
    [ExportEx(typeof(IRegistryLimiter))]
    public class RegistryLimiter : IRegistryLimiter
    {
        public void Init(ResolverMode mode, ulong totalEntries)
        {
        }

        public void Update(ResolverMode mode)
        {
        }

        public bool ExceedsLimit()
        {
            return false;
        }
        public bool ShowScanned(ResolveStatus status)
        {
            return true;    // show all scanned items on UI
        }

        /// <summary>
        /// For example, an item that already resolved with Succeeded is not resolved again, while
        /// every other status is allowed.
        /// </summary>
        public bool CanResolve(ResolveStatus status)
        {
            return status != ResolveStatus.Succeeded;
        }
    }
}
