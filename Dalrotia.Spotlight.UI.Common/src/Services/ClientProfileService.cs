/*
 * Fetches the user profile from the host by sending GetProfile with an empty DefaultArgs and
 * returning the ProfileResponse unchanged.
 */
using System;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;

namespace Dalrotia.Spotlight.UI.Common.Services
{
    [ExportEx(typeof(IProfileServiceClient))]
    public class ClientProfileService : ClientBaseService, IProfileServiceClient
    {
        public ClientProfileService(IClientCommunicationService communicationService) : base(communicationService)
        {
        }

        /// <summary>
        /// Ties this client to the host-side profile interface.
        /// </summary>
        protected override Type HostServiceType => typeof(IProfileServiceHost);

        public event EventHandler<System.EventArgs> ProfileChanged;

        public ProfileResponse GetProfile()
        {
            // Sends a new DefaultArgs rather than using the overload without arguments, the same
            // pattern the update and status clients follow.
            return SendCommand<ProfileResponse>(new DefaultArgs(), nameof(GetProfile));
        }
    }
}
