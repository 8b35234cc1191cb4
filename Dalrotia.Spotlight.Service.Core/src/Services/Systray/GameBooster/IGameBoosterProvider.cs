using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services.Systray;
using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Arguments;

namespace Dalrotia.Spotlight.Service.Core.Services.Systray.GameBooster
{
    /// <summary>
    /// Gives access to the Game Booster and its communication with the client.
    /// </summary>
    public interface IGameBoosterProvider
    {
        /// <summary>
        /// Raised when the feature state changes
        /// </summary>
        event EventHandler FeatureStateChanged;        

        /// <summary>
        /// Subscribe/unsubscribe for needed event
        /// </summary>
        event EventHandler<GameBoosterSettingsChangeArgs> GameBoosterSettingChanged;

        /// <summary>
        /// Subscribe/unsubscribe for needed event
        /// </summary>
        event EventHandler<GameBoosterEngineStateChangedArgs> EngineStateChanged;

        /// <summary>
        /// Send communication status with user agent
        /// </summary>
        event EventHandler<GameBoosterNotifyAgentArgs> ReceivedSystemAgentData;

        /// <summary>
        /// Sets method for notifying user agent connection status change
        /// </summary>
        /// <param name="delegateFunc">delegate for notify user agent connection status</param>
        void RegisterNotifyUserAgentConnectionStatusDelegate(NotifyUserAgentConnectionStatus delegateFunc);
        
        /// <summary>
        /// Sets method for sending payload data to user agent
        /// </summary>
        /// <param name="delegateFunc">delegate for send user agent data</param>
        void RegisterSendUserAgentDataDelegate(SendUserAgentData delegateFunc);

        /// <summary>
        /// Raise Changed event
        /// </summary>
        /// <param name="gameBoosterEngineStateChangedArgs">data for changed state</param>
        void RaiseEngineStateChanged(GameBoosterEngineStateChangedArgs gameBoosterEngineStateChangedArgs);

        /// <summary>
        /// Raises ReceivedSystemAgentData for subscribers.
        /// </summary>
        void RaiseReceivedSystemAgentData(GameBoosterNotifyAgentArgs gameBoosterNotifyAgentArgs);

        /// <summary>
        /// Forwards to the delegate set by RegisterNotifyUserAgentConnectionStatusDelegate; returns
        /// its result.
        /// </summary>
        bool NotifyUserAgentConnectionStatus(GameBoosterConnectionStatusArgs args);

        /// <summary>
        /// Forwards to the delegate set by RegisterSendUserAgentDataDelegate; returns its result.
        /// </summary>
        bool SendUserAgentData(GameBoosterNotifyAgentArgs args);

        /// <summary>
        /// Are we using the Game Booster at the moment?
        /// </summary>
        bool IsFeatureOn();

        /// <summary>
        /// Is game booster available.
        /// </summary>
        bool IsFeatureAvailable();

        /// <summary>
        /// This gives a signal to Game Booster to turn the it off.
        /// </summary>
        bool TurnOffGameBooster();

        /// <summary>
        /// This gives a signal to Game Booster to turn the it on.
        /// </summary>
        bool TurnOnGameBooster();
        
        /// <summary>
        /// Get feature status
        /// </summary>
        GameBoosterFeatureStatus GetFeatureStatus();
    }
}
