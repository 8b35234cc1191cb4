/*
 * Telemetry arguments for a change of one game optimization flag: who changed it, which flag, its
 * new state and the game name.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class TelemetryGameBoosterOptimizationFlagChangedArgs : DefaultArgs
    {
        public GameOptimizationFlagSource FlagSource { get; set; }
        public GameOptimizationFlagType FlagType { get; set; }
        public GameOptimizationFlagState FlagState { get; set; }
        public string Game { get; set; }
    }
}
