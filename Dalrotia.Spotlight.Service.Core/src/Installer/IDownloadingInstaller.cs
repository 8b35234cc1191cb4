/*
 * Declares asynchronous download followed by installation, returning an InstallationResult.
 */
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.Core.Installer
{
    public interface IDownloadingInstaller
    {
        Task<InstallationResult> DownloadAndInstallAsync(InstallationInfo installationInfo);
    }
}
