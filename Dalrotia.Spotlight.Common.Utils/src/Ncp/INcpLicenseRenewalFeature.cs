/*
 * Reports through one method whether license renewal is enabled.
 */
namespace Dalrotia.Spotlight.Common.Utils.Ncp
{
    public interface INcpLicenseRenewalFeature
    {
        bool IsEnabled();
    }
}
