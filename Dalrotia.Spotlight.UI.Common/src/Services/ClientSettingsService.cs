/*
 * Reads and writes settings on the host, with an elevation gate in front of every write.
 * SetSetting, SetSettingsCollection and Reset first call IsAllowed with the request's
 * IsUacRequired flag, and a refusal returns a Denied response built locally, with nothing sent.
 * Reads are never gated. One successful elevation is remembered in _isUacConfirmed for the life of
 * the instance, so later gated writes skip the prompt.
 */
using System;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.UI.Common.UAC;

namespace Dalrotia.Spotlight.UI.Common.Services
{
    /// <summary>
    /// A client to manage settings.
    /// </summary>
    [ExportEx(typeof(ISettingsServiceClient))]
    public class ClientSettingsService : ClientBaseService, ISettingsServiceClient
    {
        private readonly IUserAccountControl _userAccountControl;
        /// <summary>
        /// Set once ConfirmElevation succeeds, and never reset in this class. A false result leaves
        /// it false, so the next gated call prompts again.
        /// </summary>
        private bool _isUacConfirmed;

        protected override Type HostServiceType => typeof(ISettingsServiceHost);

        public ClientSettingsService(IClientCommunicationService communicationService, IUserAccountControl userAccountControl) : base(communicationService)
        {
            _userAccountControl = userAccountControl;
        }

        public DefaultResponse SetSetting<T>(SetSettingArgs<T> args)
        {
            // Runs before anything is sent, so a refused elevation means the host never receives
            // the write.
            if (!IsAllowed(args.IsUacRequired))
            {
                return new DefaultResponse { Response = EResponse.Denied };
            }
            // The value type T is passed as a second type argument to SendCommand, alongside the
            // response type.
            return SendCommand<DefaultResponse, T>(args, nameof(SetSetting));
        }

        public GetSettingResponse<T> GetSetting<T>(GetSettingArgs args)
        {
            // Reads need no elevation and go straight to the host.
            return SendCommand<GetSettingResponse<T>, T>(args, nameof(GetSetting));
        }

        public DefaultResponse SetSettingsCollection(SetSettingsCollectionArgs args)
        {
            if (!IsAllowed(args.IsUacRequired))
            {
                return new DefaultResponse { Response = EResponse.Denied };
            }
            return SendCommand<DefaultResponse>(args, nameof(SetSettingsCollection));
        }

        public GetSettingsCollectionResponse GetSettingsCollection(GetSettingsCollectionArgs args)
        {
           return SendCommand<GetSettingsCollectionResponse>(args, nameof(GetSettingsCollection));
        }

        public ResetSettingsResponse<T> Reset<T>(ResetSettingArgs args)
        {
            if (!IsAllowed(args.IsUacRequired))
            {
                // Builds a typed ResetSettingsResponse<T> marked Denied, so callers of Reset
                // always get the same response type whether or not the request was sent.
                Dalrotia.Spotlight.Common.Interface.Response.ResetSettingsResponse<T> response = new ResetSettingsResponse<T>();
                response.Response = EResponse.Denied;
                return response;
            }
            return SendCommand<ResetSettingsResponse<T>, T>(args, nameof(Reset));
        }

        private bool IsAllowed(bool isUacRequired)
        {
            // Example: IsUacRequired false returns true with no prompt. If it is true and an
            // earlier call was confirmed, it also returns true with no prompt.
            if (!isUacRequired || _isUacConfirmed)
            {
                return true;
            }
            // Runs only when elevation is required and not yet confirmed, and stores the outcome
            // so that a success is reused by later calls.
            _isUacConfirmed = _userAccountControl.ConfirmElevation();
            return _isUacConfirmed;
        }

        public event EventHandler<SettingsChangedArgs> SettingsChanged;
    }
}
