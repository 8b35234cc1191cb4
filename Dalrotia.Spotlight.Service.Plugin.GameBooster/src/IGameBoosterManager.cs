/*
 * Declares the service-side controller for the game booster engine. It covers Start and Stop with
 * IsRunning, a hardware compatibility check, the engine's built-in whitelist, relaying user agent
 * connection state and data, and reapplying settings named by key. EngineStateChanged and
 * ReceivedSystemAgentData report back to listeners.
 */
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Security.Principal;
using System;
using DryIocAttributes;
using JetBrains.Annotations;
using Serilog;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Settings;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Response;
using Dalrotia.Spotlight.Service.Core.Interface;
using Dalrotia.Spotlight.Service.Plugin.GameBooster.Settings;

namespace Dalrotia.Spotlight.Service.Plugin.GameBooster
{
    internal interface IGameBoosterManager
    {

        bool Start();
        bool Stop();

        GameBoosterHardwareIncompatibleReason GetHardwareIncompatibilityReason();

        IEnumerable<string> GetBuiltInWhitelistedApps();

        bool NotifyUserAgentConnectionStatus(uint processId, bool connected);
        /// <summary>
        /// size travels with data, matching the shape of the native ReceiveDataFromUserLevel
        /// export.
        /// </summary>
        bool SendUserAgentData(uint processId, string data, uint size);

        void ApplyConfiguration(string[] configKeys);

        bool IsRunning { get; }

        event EventHandler<GameBoosterNotifyAgentArgs> ReceivedSystemAgentData;
        event EventHandler<GameBoosterEngineStateChangedArgs> EngineStateChanged;
    }
}
