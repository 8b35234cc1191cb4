/*
 * Supplies one RigId through a read-only property.
 */
using Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces.Supplemental;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Internal
{
    public interface IRigIdProvider
    {
        RigId RigId { get; }
    }
}
