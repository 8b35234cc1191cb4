/*
 * Forces TLS 1.2 or newer, or restores a configuration described by
 * SecurityProtocolsRestoreConfigurationArgs. Both calls return only a status response.
 */
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Common.Interface.Services
{
    public interface ISecurityProtocolsServiceBase
    {
        DefaultResponse EnforceTls12OrAbove();
        DefaultResponse RestoreConfiguration(SecurityProtocolsRestoreConfigurationArgs args);
    }
}
