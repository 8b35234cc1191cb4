/*
 * Supplies the adapter list, rebuilding it when forceRefresh is true.
 */
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.GPU
{
    public interface IGpuInformation
    {
        List<IGpuAdapter> GetAdapters(bool forceRefresh);
    }
}
