/*
 * Exposes the endpoint protection installation engine to a client process: starting, cancelling,
 * blocking and unblocking installation, and reporting its progress and status. The engine's
 * ProgressChanged and StatusChanged notifications are wrapped in argument objects and sent through
 * SendEvent under this host's event names. Install, Cancel and UnblockInstallation return Ok
 * without checking any outcome, so clients follow results through those events or through
 * GetProgress and GetStatus.
 */
using System;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.Installer;
using Dalrotia.Spotlight.Service.Core.Installer;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Services
{
    [ExportEx(typeof(IEndpointProtectionInstallerServiceHost))]
    public class EndpointProtectionInstallerServiceHost : HostBaseService, IEndpointProtectionInstallerServiceHost
    {
        private readonly IInstallationEngine _installationEngine;
        public EndpointProtectionInstallerServiceHost(IHostCommunicationService communicationService, IInstallationEngine installationEngine) : base(communicationService)
        {
            
            // Strict event ordering is switched on for the communication service before the engine
            // handlers are attached, so it is in force from the first progress or status event.
            communicationService.IsStrictEventOrdering = true;
            _installationEngine = installationEngine;
            _installationEngine.ProgressChanged += (sender, progress) => SendEvent(nameof(ProgressChanged),
                new ProgressChangedArgs() { Progress = progress });
            _installationEngine.StatusChanged += (sender, status) => SendEvent(nameof(StatusChanged),
                new InstallationStatusChangedArgs() { Status = status });
        }
        public event EventHandler<ProgressChangedArgs> ProgressChanged;

        public event EventHandler<InstallationStatusChangedArgs> StatusChanged;

        protected override Type ClientServiceType => typeof(IEndpointProtectionInstallerServiceClient);

        public InstallationProgressResponse GetProgress()
        {
            var installationProgress = _installationEngine.CurrentProgress;

            return new InstallationProgressResponse()
            {
                Progress = installationProgress,
                Response = installationProgress.HasValue ? EResponse.Ok : EResponse.InvalidInput
            };
        }

        public InstallationStatusResponse GetStatus()
        {
            return new InstallationStatusResponse() 
            {
                Status = _installationEngine.Status,
                Response = EResponse.Ok
            };
        }

        public DefaultResponse Install()
        {
            // Every installation started through this host is recorded with
            // InstallationReason.User.
            _installationEngine.Start(InstallationReason.User);

            return DefaultResponse.Ok;
        }

        public DefaultResponse Cancel()
        {
            _installationEngine.Cancel();

            return DefaultResponse.Ok;
        }

        public DefaultResponse BlockInstallation()
        {
            // If the engine refuses to block, the answer is InvalidInput rather than Error.
            return new DefaultResponse(_installationEngine.TryBlockInstallation() ? EResponse.Ok : EResponse.InvalidInput);
        }

        public DefaultResponse UnblockInstallation()
        {
            _installationEngine.UnblockInstallation();

            return DefaultResponse.Ok;
        }
    }
}
