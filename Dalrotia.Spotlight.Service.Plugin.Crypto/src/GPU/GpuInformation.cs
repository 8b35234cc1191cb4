/*
 * Caches a list of GPU adapters behind a lock. GetAdapters builds it on the first call or when
 * forceRefresh is set, and InitAdapters replaces it with a new, empty list.
 */
using System.Collections.Generic;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.GPU
{
    [ExportEx(typeof (IGpuInformation))]
    public class GpuInformation : IGpuInformation
    {
        private List<IGpuAdapter> _adapters;

        public List<IGpuAdapter> GetAdapters(bool forceRefresh)
        {
            lock (_syncObject)
            {
                if (_adapters == null || forceRefresh)
                {
                    InitAdapters();
                }
                // Callers get the cached instance itself, so every caller shares one list until
                // the next rebuild.
                return _adapters;
            }
        }

        private void InitAdapters()
        {
            _adapters = new List<IGpuAdapter>();
        }

        private readonly object _syncObject = new object();
    }
}
