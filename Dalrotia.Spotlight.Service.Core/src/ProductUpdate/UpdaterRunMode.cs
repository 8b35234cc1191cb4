/*
 * Lists updater run modes: install or uninstall the service, check only, or check and install.
 */
namespace Dalrotia.Spotlight.Service.Core.ProductUpdate
{
    public enum UpdaterRunMode
    {
        InstallService,
        UninstallService,
        CheckOnly,
        CheckAndInstall
    }
}
