/*
 * A client proxy for email: GetEmail sends an empty DefaultArgs through the inherited SendCommand
 * and returns the result typed as EmailProviderResponse.
 */
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Response;
using Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Services;
using DryIocAttributes;
using System;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.Services
{
    [ExportEx(typeof(IEmailServiceClient))]
    public class ClientEmailService : ClientBaseService, IEmailServiceClient
    {
        public ClientEmailService(IClientCommunicationService communicationService) : base(communicationService)
        {

        }

        /// <summary>
        /// Overrides the base member to name IEmailServiceHost as this client's host service type.
        /// </summary>
        protected override Type HostServiceType => typeof(IEmailServiceHost);

        public EmailProviderResponse GetEmail()
        {
            return SendCommand<EmailProviderResponse>(new DefaultArgs());
        }
    }
}
