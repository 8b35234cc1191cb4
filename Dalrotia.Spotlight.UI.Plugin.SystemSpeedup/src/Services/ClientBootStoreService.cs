/*
 * Client-side proxy for the boot store host service. Each method sends its argument object, along
 * with its own method name as the command name, through the base class's SendCommand and returns
 * the typed response. HostServiceType tells the base class which host interface the commands are
 * aimed at.
 */
using System;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using DryIocAttributes;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.BootOptimizer;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.Services
{
    [ExportEx(typeof(IBootStoreServiceClient), IfAlreadyExported.AppendNotKeyed)]
    public class ClientBootStoreService
        : ClientBaseService, IBootStoreServiceClient
    {
        public ClientBootStoreService(IClientCommunicationService communicationService)
            : base(communicationService)
        {
        }

        /// <summary>
        /// Selects the host contract that receives the commands sent by this client.
        /// </summary>
        protected override Type HostServiceType => typeof(IBootStoreServiceHost);

        /// <summary>
        /// nameof ties the command name to the method name, so renaming a method changes the
        /// command sent and it must still match the host.
        /// </summary>
        public BootStoreGetItemsResponse GetItems(BootStoreGetItemsArgs args) =>
            SendCommand<BootStoreGetItemsResponse>(args, nameof(GetItems));

        public BootStoreItemResponse GetItem(BootStoreGetDeleteArgs args) =>
            SendCommand<BootStoreItemResponse>(args, nameof(GetItem));

        public DefaultResponse DeleteItem(BootStoreGetDeleteArgs args) =>
            SendCommand<DefaultResponse>(args, nameof(DeleteItem));

        /// <summary>
        /// BeginUpdate and EndUpdate take the same argument type and both return only a
        /// DefaultResponse.
        /// </summary>
        public DefaultResponse BeginUpdate(BootStoreBeginEndUpdateArgs args) =>
            SendCommand<DefaultResponse>(args, nameof(BeginUpdate));

        public DefaultResponse EndUpdate(BootStoreBeginEndUpdateArgs args) =>
            SendCommand<DefaultResponse>(args, nameof(EndUpdate));
    }
}
