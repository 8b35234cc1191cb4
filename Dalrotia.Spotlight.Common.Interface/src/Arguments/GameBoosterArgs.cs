/*
 * Game booster messages. The connection status and agent notification messages each tag their
 * payload with a user process Id. The agent notification sends Data with a separate Size. The
 * engine state change message carries the new GameBoosterEngineState.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    #region ConnectionStatus

    [Serializable]
    public class GameBoosterConnectionStatusArgs : DefaultArgs
        {
        public bool ConnectionStatus { get; set; }

                public uint UserProcessId { get; set; }
    }

    #endregion

    #region EngineStateChangedArgs

    public class GameBoosterEngineStateChangedArgs : DefaultArgs
    {
        public GameBoosterEngineState EngineState { get; set; }
    }

    #endregion

    #region NotifyAgent

    [Serializable]
    public class GameBoosterNotifyAgentArgs : DefaultArgs
        {
        public string Data { get; set; }

        public uint Size { get; set; }

                public uint UserProcessId { get; set; }
    }

    #endregion
}
