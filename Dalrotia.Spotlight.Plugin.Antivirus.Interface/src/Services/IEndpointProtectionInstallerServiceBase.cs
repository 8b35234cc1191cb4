/*
 * Contract for driving an installation: start or cancel it, block or unblock it. Progress and
 * status can be read by polling GetProgress and GetStatus or by listening to ProgressChanged and
 * StatusChanged.
 */
using System;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services
{
    public interface IEndpointProtectionInstallerServiceBase
    {
        InstallationProgressResponse GetProgress();

        InstallationStatusResponse GetStatus();

        DefaultResponse Install();

        DefaultResponse Cancel();

        DefaultResponse BlockInstallation();

        DefaultResponse UnblockInstallation();

        event EventHandler<ProgressChangedArgs> ProgressChanged;

        event EventHandler<InstallationStatusChangedArgs> StatusChanged;
    }
}
