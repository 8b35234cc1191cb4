/*
 * Arguments carrying a single input string for a test service call.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class TestServiceArgs : DefaultArgs
    {
        public string InputData { get; set; }
    }
}
