/*
 * Declares getters for the installation, endpoint, fingerprint and hardware identifier strings.
 */
namespace Dalrotia.Spotlight.Service.Core.Devices.Common
{
    public interface IGenIdentityInfo
    {
        string GetInstallationId();

        string GetEndpointId();

        string GetFingerprint();

        string GetHwId();
    }
}
