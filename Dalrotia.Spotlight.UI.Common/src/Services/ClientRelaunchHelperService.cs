/*
 * Asks the host to relaunch the service, or the service together with its applications, and then
 * shuts this application down. Shutdown starts only when the host answers with EResponse.Success.
 * The result is returned either way, so the caller can react to a failure while the app keeps
 * running.
 */
using System;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;

namespace Dalrotia.Spotlight.UI.Common.Services
{
    [ExportEx(typeof(IRelaunchHelperServiceClient))]
    [ExportEx(typeof(IRelaunchHelperServiceBase))]
    public class ClientRelaunchHelperService : ClientBaseService, IRelaunchHelperServiceClient
    {
        /// <summary>
        /// The shutdown service is injected through the constructor and used only after a
        /// successful relaunch request.
        /// </summary>
        private readonly IAppShutdownService _shutdownService;

        public ClientRelaunchHelperService(IClientCommunicationService communicationService, IAppShutdownService shutdownService) : base(communicationService)
        {
            _shutdownService = shutdownService;
        }
        
        protected override Type HostServiceType => typeof(IRelaunchHelperServiceHost);

        public DefaultResponse RelaunchServiceAndApplications()
        {
            var result = SendCommand<DefaultResponse>(nameof(RelaunchServiceAndApplications));
            // Shutting down only on Success keeps the UI alive when the host refuses or fails, so
            // the caller can still report the returned result.
            if (result.Response == EResponse.Success)
            {
                // The call is not awaited, so the method returns the result at once while shutdown
                // goes on.
                _shutdownService.ShutdownAsync();
            }
            return result;
        }

        public DefaultResponse RelaunchService()
        {
            var result = SendCommand<DefaultResponse>(nameof(RelaunchService));
            if (result.Response == EResponse.Success)
            {
                // Same rule as above: shutdown follows only a successful relaunch of the service.
                _shutdownService.ShutdownAsync();
            }
            return result;
        }
    }
}
