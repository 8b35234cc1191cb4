/*
 * A client proxy for the password manager storage host, offering get, list keys, set, remove and
 * clear operations. Each method forwards the caller's argument object unchanged to the inherited
 * SendCommand and returns the typed response. Set, Remove and Clear return a plain
 * DefaultResponse, while Get and GetKeys return dedicated response types.
 */
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Response;
using Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Services;
using DryIocAttributes;
using System;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.Services
{
    [ExportEx(typeof(IPasswordManagerStorageClient))]
    public class PasswordManagerStorageServiceClient : ClientBaseService, IPasswordManagerStorageClient
    {
        public PasswordManagerStorageServiceClient(IClientCommunicationService communicationService)
            : base(communicationService)
        {
        }

        public PwmStorageGetResponse Get(PwmStorageGetArgs args)
        {
            return SendCommand<PwmStorageGetResponse>(args);
        }

        /// <summary>
        /// GetKeys and Clear take the same PwmStorageArgs type and differ only in the response type
        /// they request.
        /// </summary>
        public PwmStorageKeysResponse GetKeys(PwmStorageArgs args)
        {
            return SendCommand<PwmStorageKeysResponse>(args);
        }

        public DefaultResponse Set(PwmStorageSetArgs args)
        {
            return SendCommand<DefaultResponse>(args);
        }

        public DefaultResponse Remove(PwmStorageRemoveArgs args)
        {
            return SendCommand<DefaultResponse>(args);
        }

        public DefaultResponse Clear(PwmStorageArgs args)
        {
            return SendCommand<DefaultResponse>(args);
        }

        /// <summary>
        /// Names IPasswordManagerStorageHost as this client's host service type for the base class.
        /// </summary>
        protected override Type HostServiceType => typeof(IPasswordManagerStorageHost);
    }
}
