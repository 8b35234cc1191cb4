/*
 * Starts the SDK host, reporting failure, a fresh start or an already running instance.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient
{
    using System;

    internal interface IOpswatSdkHostLauncher : IDisposable
    {
        HostLauncherResult StartHost();
    }
}
