/*
 * Client-side proxy exported under IAntivirusSchedulerServiceClient that offers a single
 * password-protection query to the IAntivirusSchedulerServiceHost contract.
 */
using System;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Services
{
    [ExportEx(typeof(IAntivirusSchedulerServiceClient))]
    public class AntivirusSchedulerServiceClient : ClientBaseService, IAntivirusSchedulerServiceClient
    {
        public AntivirusSchedulerServiceClient(IClientCommunicationService communicationService)
            : base(communicationService)
        {
        }

        protected override Type HostServiceType { get; } = typeof(IAntivirusSchedulerServiceHost);

        #region IAntivirusSchedulerServiceClient members

        public PasswordProtectedResponse IsPasswordProtected()
        {
            // No argument object is sent here, whereas the quarantine client's method with the
            // same command name passes a PasswordProtectionAreaArgs.
            return SendCommand<PasswordProtectedResponse>("IsPasswordProtected");
        }

        #endregion
    }
}
