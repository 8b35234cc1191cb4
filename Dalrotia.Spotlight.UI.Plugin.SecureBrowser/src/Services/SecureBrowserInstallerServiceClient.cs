using System;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.SecureBrowser.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SecureBrowser.Interface.Common;
using Dalrotia.Spotlight.Plugin.SecureBrowser.Interface.Services;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.SecureBrowser.Services
{
    /// <summary>
    /// The UI's proxy of the secure browser installer in the service; each call is a command to
    /// the host, whose progress and status events arrive here.
    /// </summary>
    [ExportEx(typeof(ISecureBrowserInstallerServiceClient))]
    [ExportEx(typeof(ISecureBrowserInstallerServiceBase))]
    public class SecureBrowserInstallerServiceClient : ClientBaseService, ISecureBrowserInstallerServiceClient
    {
        public SecureBrowserInstallerServiceClient(IClientCommunicationService communicationService) : base(communicationService)
        {
        }

        protected override Type HostServiceType => typeof(ISecureBrowserInstallerServiceHost);

        public event EventHandler<ProgressChangedArgs> ProgressChanged;
        public event EventHandler<InstallationStatusChangedArgs> StatusChanged;

        public DefaultResponse<bool> IsFeatureAvailable() => SendCommand<DefaultResponse<bool>>();

        public DefaultResponse<bool> IsBrowserInstalled() => SendCommand<DefaultResponse<bool>>();

        public DefaultResponse<bool> AreOtherSecureBrowsersInstalled() => SendCommand<DefaultResponse<bool>>();

        public DefaultResponse<string> GetBrowserPath() => SendCommand<DefaultResponse<string>>();

        public DefaultResponse<InstallationProgress?> GetProgress() => SendCommand<DefaultResponse<InstallationProgress?>>();

        public DefaultResponse<InstallationStatus?> GetStatus() => SendCommand<DefaultResponse<InstallationStatus?>>();

        public DefaultResponse Install(InstallArgs args) => SendCommand<DefaultResponse>(args);
    }
}
