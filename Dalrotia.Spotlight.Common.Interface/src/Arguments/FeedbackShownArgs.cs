using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    /// <summary>
    /// Records that the feedback prompt was shown and whether it was triggered.
    /// </summary>
    [Serializable]
    public class FeedbackShownArgs : DefaultArgs
    {
        public FeedbackSource Source { get; set; }
        public bool Triggered { get; set; }
    }
}
