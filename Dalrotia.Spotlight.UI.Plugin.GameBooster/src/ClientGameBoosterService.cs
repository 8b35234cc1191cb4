/*
 * Typed client proxy for the game booster host service. Each method forwards to the inherited
 * SendCommand and returns the typed response it gets back. The command key is the calling method's
 * own name, taken with nameof, and the argument object is passed along where the method has one.
 * HostServiceType tells the base which host contract these commands target. The three events are
 * only declared in this class.
 */
using System;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Response;
using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Services;

namespace Dalrotia.Spotlight.UI.Plugin.GameBooster
{
    /// <summary>
    /// Registers this class with the DryIoc container as the implementation of
    /// IGameBoosterServiceClient, so consumers resolve it through the interface.
    /// </summary>
    [ExportEx(typeof(IGameBoosterServiceClient))]
    public class ClientGameBoosterService : ClientBaseService, IGameBoosterServiceClient
    {
        /// <summary>
        /// The base class uses this to pick the host-side contract; every command below is
        /// addressed to IGameBoosterServiceHost.
        /// </summary>
        protected override Type HostServiceType => typeof(IGameBoosterServiceHost);

        public event EventHandler<GameBoosterNotifyAgentArgs>   ReceivedSystemAgentData;
        public event EventHandler<GameBoosterEngineStateChangedArgs> EngineStateChanged;
        public event EventHandler<GameBoosterGameDetailArgs> GameInfoDetailsChanged;

        /// <summary>
        /// The communication service is handed to the base class, which owns the channel that
        /// SendCommand uses.
        /// </summary>
        public ClientGameBoosterService(IClientCommunicationService communicationService)
            : base(communicationService)
        {
        }

        public DefaultResponse<bool> IsFeatureAvailable()
        {
            // Because the key comes from nameof, renaming any method in this class changes the
            // command string that is sent.
            return SendCommand<DefaultResponse<bool>>(nameof(IsFeatureAvailable));
        }

        public DefaultResponse<bool> IsParticipantOfGameBoosterExperiment()
        {
            return SendCommand<DefaultResponse<bool>>(nameof(IsParticipantOfGameBoosterExperiment));
        }

        public DefaultResponse TurnOnFeature()
        {
            return SendCommand<DefaultResponse>(nameof(TurnOnFeature));
        }

        public DefaultResponse TurnOffFeature()
        {
            return SendCommand<DefaultResponse>(nameof(TurnOffFeature));
        }

        public DefaultResponse<bool> IsFeatureOn()
        {
            return SendCommand<DefaultResponse<bool>>(nameof(IsFeatureOn));
        }

        public GameBoosterHardwareIncompatibleResponse GetHardwareIncompatibilityReason()
        {
            return SendCommand<GameBoosterHardwareIncompatibleResponse>(nameof(GetHardwareIncompatibilityReason));
        }

        public GameBoosterGetBuiltInWhitelistedAppsResponse GetBuiltInWhitelistedApps()
        {
            return SendCommand<GameBoosterGetBuiltInWhitelistedAppsResponse>(nameof(GetBuiltInWhitelistedApps));
        }

        public GameBoosterGetGameListResponse GetGameList()
        {
            return SendCommand<GameBoosterGetGameListResponse>(nameof(GetGameList));
        }

        public DefaultResponse AddGameToWhiteList(GameBoosterAddGameArgs args)
        {
            // Methods that take arguments use the SendCommand overload that sends the args object
            // together with the command name.
            return SendCommand<DefaultResponse>(args, nameof(AddGameToWhiteList));
        }

        public DefaultResponse RemoveGameFromBlackList(GameBoosterRemoveGameArgs args)
        {
            return SendCommand<DefaultResponse>(args, nameof(RemoveGameFromBlackList));
        }

        public DefaultResponse EditGame(GameBoosterEditGameArgs args)
        {
            return SendCommand<DefaultResponse>(args, nameof(EditGame));
        }

        public DefaultResponse<bool> NotifyUserAgentConnectionStatus(GameBoosterConnectionStatusArgs args)
        {
            return SendCommand<DefaultResponse<bool>>(args, nameof(NotifyUserAgentConnectionStatus));
        }

        public DefaultResponse<bool> SendUserAgentData(GameBoosterNotifyAgentArgs args)
        {
            return SendCommand<DefaultResponse<bool>>(args, nameof(SendUserAgentData));
        }
    }
}
