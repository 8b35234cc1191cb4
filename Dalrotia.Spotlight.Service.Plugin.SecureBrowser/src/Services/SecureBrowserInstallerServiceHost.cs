/*
 * Exposes the secure browser install engine and the browser service to clients through the host
 * communication base class. Each client call is answered from the engine or the service and
 * wrapped in a response object. The engine's progress and status events are forwarded to clients
 * as named events, with strict event ordering switched on for the communication service.
 */
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.SecureBrowser.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SecureBrowser.Interface.Common;
using Dalrotia.Spotlight.Plugin.SecureBrowser.Interface.Services;
using DryIocAttributes;
using System;
using Dalrotia.Spotlight.Service.Plugin.SecureBrowser.Installer;

namespace Dalrotia.Spotlight.Service.Plugin.SecureBrowser.Services
{
    [ExportEx(typeof(ISecureBrowserInstallerServiceHost))]
    [ExportEx(typeof(ISecureBrowserInstallerServiceBase))]
    public class SecureBrowserInstallerServiceHost : HostBaseService, ISecureBrowserInstallerServiceHost
    {
        #pragma warning disable 67
        public event EventHandler<ProgressChangedArgs> ProgressChanged;
        public event EventHandler<InstallationStatusChangedArgs> StatusChanged;
        #pragma warning restore 67

        readonly ISecureBrowserService _service;
        readonly ISecureBrowserInstallEngine _installationEngine;

        public SecureBrowserInstallerServiceHost(IHostCommunicationService communicationService, ISecureBrowserService service, ISecureBrowserInstallEngine installationEngine)
            : base(communicationService)
        {
            communicationService.IsStrictEventOrdering = true;
            
            _service = service;

            _installationEngine = installationEngine;
            // The event names come from this class's own events, which are never raised directly;
            // they only supply the names passed to SendEvent.
            _installationEngine.ProgressChanged += (sender, progress) => SendEvent(nameof(ProgressChanged), new ProgressChangedArgs { Progress = progress });
            _installationEngine.StatusChanged += (sender, status) => SendEvent(nameof(StatusChanged), new InstallationStatusChangedArgs { Status = status });
        }

        protected override Type ClientServiceType => typeof(ISecureBrowserInstallerServiceClient);

        public DefaultResponse<Common.Interface.InstallationProgress?> GetProgress()
        {
            // Progress is null until the first Start, so before any run the response is Failed
            // with no data.
            var progress = _installationEngine.CurrentProgress;

            return new DefaultResponse<Common.Interface.InstallationProgress?>
            {
                Response = progress.HasValue ? EResponse.Ok : EResponse.Failed,
                Data = progress
            };
        }

        public DefaultResponse<InstallationStatus?> GetStatus()
        {
            // Always Ok, because the engine reports NotInstalled when no status has been stored.
            return new DefaultResponse<InstallationStatus?>
                {
                    Response = EResponse.Ok,
                    Data = _installationEngine.Status
                };
        }

        public DefaultResponse Install(InstallArgs args)
        {
            // Start throws InvalidOperationException while a run is in progress or once the
            // browser is installed; otherwise this returns Ok as soon as the run is queued, and
            // the outcome arrives through StatusChanged.
            _installationEngine.Start(args.SetAsDefaultBrowser, args.RunSource);

            return DefaultResponse.Ok;
        }

        public DefaultResponse<bool> IsFeatureAvailable()
        {
            return new DefaultResponse<bool>(_service.IsFeatureAvailable());
        }

        public DefaultResponse<bool> IsBrowserInstalled()
        {
            return new DefaultResponse<bool>(_service.IsBrowserInstalled());
        }

        public DefaultResponse<bool> AreOtherSecureBrowsersInstalled()
        {
            return new DefaultResponse<bool>(_service.AreOtherSecureBrowsersInstalled());
        }

        public DefaultResponse<string> GetBrowserPath()
        {
            // An empty string, not null, when no secure browser is found.
            return new DefaultResponse<string>(_service.GetBrowserPath());
        }
    }
}
