/*
 * Declares asynchronous installation from a given installer file path, returning an
 * InstallationResult.
 */
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.Core.Installer
{
    internal interface IInstallerRunner
    {
        Task<InstallationResult> InstallAsync(string installerFile, InstallationInfo installationInfo);
    }
}
