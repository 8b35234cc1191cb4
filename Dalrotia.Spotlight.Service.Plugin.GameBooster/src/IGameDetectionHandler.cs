/*
 * Declares the component that receives game detections from the engine. GameDetected has the
 * native GameDetectionCallback type, so it is the delegate passed when the engine is initialized,
 * and GameDetailsChanged reports changes to listeners.
 */
using Serilog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Core.Interface;
using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Arguments;

namespace Dalrotia.Spotlight.Service.Plugin.GameBooster
{
    internal interface IGameDetectionHandler
    {
        event EventHandler<GameBoosterGameDetailArgs> GameDetailsChanged;

        ISet<string> CurrentlyPlayingGamePaths { get; }

        GameDetectionCallback GameDetected { get; }

        void Start();
        void Stop();
    }
}
