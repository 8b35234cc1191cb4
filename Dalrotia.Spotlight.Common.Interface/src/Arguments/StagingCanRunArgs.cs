/*
 * Asks whether the given staging operation is allowed to run.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Staging;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class StagingCanRunArgs : DefaultArgs
    {
        public StagingOperation Operation { get; set; }
    }
}
