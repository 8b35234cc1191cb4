using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class CustomerFeedbackArgs : DefaultArgs
    {
        public FeedbackSource Source { get; set; }
        public bool Triggered { get; set; }
        /// <summary>
        /// The rating is a plain int; no range is enforced here.
        /// </summary>
        public int Rating { get; set; }
        public string Comments { get; set; }
        public bool Complete { get; set; }
    }
}
