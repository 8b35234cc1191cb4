/*
 * Client-side proxy for quarantine operations, exported under IAntivirusQuarantineServiceClient
 * with IAntivirusQuarantineServiceHost as its host contract type. Each method sends its arguments
 * and a command name through the inherited SendCommand and returns the response object. The four
 * events are typed with list, restore, delete and default argument objects.
 */
using System;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Services
{
    [ExportEx(typeof(IAntivirusQuarantineServiceClient))]
    public class AntivirusQuarantineServiceClient : ClientBaseService, IAntivirusQuarantineServiceClient
    {
        public AntivirusQuarantineServiceClient(IClientCommunicationService communicationService)
            : base(communicationService)
        {
        }

        protected override Type HostServiceType { get; } = typeof(IAntivirusQuarantineServiceHost);

        #region IAntivirusQuarantineServiceClient members

        public event EventHandler<QuarantineListArgs> ItemsReady;

        public event EventHandler<RestoreResultArgs> ItemsRestored;

        public event EventHandler<QuarantineDeleteResultArgs> ItemsDeleted;

        public event EventHandler<DefaultArgs> ItemsChanged;

        /// <summary>
        /// The response type carries no item list; the only member here typed with
        /// QuarantineListArgs is the ItemsReady event.
        /// </summary>
        public DefaultResponse GetQuarantineItems()
        {
            return SendCommand<DefaultResponse>("GetQuarantineItems");
        }

        public DefaultResponse RestoreItems(QuarantineRestoreArgs args)
        {
            return SendCommand<DefaultResponse>(args, "RestoreItems");
        }

        public DefaultResponse DeleteItems(QuarantineItemListArgs args)
        {
            return SendCommand<DefaultResponse>(args, "DeleteItems");
        }

        /// <summary>
        /// Unlike the scheduler client's parameterless method of the same command name, this one
        /// sends a PasswordProtectionAreaArgs along with the query.
        /// </summary>
        public PasswordProtectedResponse IsPasswordProtected(PasswordProtectionAreaArgs args)
        {
            return SendCommand<PasswordProtectedResponse>(args, "IsPasswordProtected");
        }

        #endregion
    }
}
