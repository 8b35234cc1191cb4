/*
 * Serializable game booster state; the default value 0 means Started, not Stopped.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public enum GameBoosterEngineState: int
    {
        Started = 0,
        Stopped = 1
    }
}
