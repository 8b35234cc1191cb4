/*
 * Creates an IInstallerConfiguration, and the caller owns disposing it.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Installer
{
    internal interface IInstallerConfigurationFactory
    {
        IInstallerConfiguration Create();
    }
}
