/*
 * Installs endpoint protection asynchronously. It reports through a ProgressHandler, honours a
 * cancellation token and records the installation reason.
 */
using Dalrotia.Spotlight.Service.Core.Installer;
using System.Threading;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Installer
{
    internal interface IEndpointProtectionInstaller
    {
        Task<InstallationResult> InstallAsync(ProgressHandler progressHandler, CancellationToken cancellationToken, InstallationReason reason);
    }
}
