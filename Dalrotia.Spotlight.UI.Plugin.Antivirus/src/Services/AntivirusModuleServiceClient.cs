/*
 * Client-side proxy for the antivirus module host. Each method forwards its argument object and a
 * command name string to the inherited SendCommand and returns the typed response. The class is
 * exported to the DryIoc container under IAntivirusModuleServiceClient, and HostServiceType names
 * IAntivirusModuleServiceHost as the host contract type.
 */
using System;
using System.Text;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Services
{
    [ExportEx(typeof(IAntivirusModuleServiceClient))]
    public class AntivirusModuleServiceClient : ClientBaseService, IAntivirusModuleServiceClient
    {
        public AntivirusModuleServiceClient(IClientCommunicationService communicationService)
            : base(communicationService)
        {
        }

        protected override Type HostServiceType { get; } = typeof(IAntivirusModuleServiceHost);

        public event EventHandler<EventArgs> ModuleStatusChanged;

        public event EventHandler<EventArgs> ModuleAvailabilityChanged;

        #region IAntivirusModuleServiceClient members

        public GetStatusResponse GetStatus(GetStatusArgs args)
        {
            return SendCommand<GetStatusResponse>(args, "GetStatus");
        }

        public DefaultResponse SetStatus(SetStatusArgs args)
        {
            return SendCommand<DefaultResponse>(args, "SetStatus");
        }

        public IsSetStatusProtectedResponse IsSetStatusProtected(SetStatusArgs args)
        {
            return SendCommand<IsSetStatusProtectedResponse>(args, "IsSetStatusProtected");
        }

        public IsPasswordCorrectResponse IsPasswordCorrect(IsPasswordCorrectArgs args)
        {
            // The caller's args object is changed in place: the password is replaced by the Base64
            // of its UTF-8 bytes, so "abc" is sent as "YWJj". Reusing the same args for a second
            // call would encode it twice. A null password makes GetBytes throw before anything is
            // sent.
            args.Password = Convert.ToBase64String(Encoding.UTF8.GetBytes(args.Password));
            return SendCommand<IsPasswordCorrectResponse>(args, "IsPasswordCorrect");
        }

        public IsModuleAvailableResponse IsModuleAvailable(IsModuleAvailableArgs args)
        {
            return SendCommand<IsModuleAvailableResponse>(args, "IsModuleAvailable");
        }

        #endregion
    }
}
