/*
 * Contract for an installer service: checks of availability, installation and browser path return
 * wrapped results, and Install takes the request options. Progress and status can be polled with
 * GetProgress and GetStatus or followed through ProgressChanged and StatusChanged, whose payloads
 * carry the same types.
 */
using System;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.SecureBrowser.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SecureBrowser.Interface.Common;

namespace Dalrotia.Spotlight.Plugin.SecureBrowser.Interface.Services
{
    public interface ISecureBrowserInstallerServiceBase
    {
        DefaultResponse<bool> IsFeatureAvailable();

        DefaultResponse<bool> IsBrowserInstalled();

        DefaultResponse<bool> AreOtherSecureBrowsersInstalled();

        DefaultResponse<string> GetBrowserPath();

        event EventHandler<ProgressChangedArgs> ProgressChanged;

        event EventHandler<InstallationStatusChangedArgs> StatusChanged;

        DefaultResponse<InstallationProgress?> GetProgress();

        DefaultResponse<InstallationStatus?> GetStatus();

        DefaultResponse Install(InstallArgs args);
    }
}
