/*
 * Adds the reason a message was skipped to the in-product message event arguments.
 */
namespace Dalrotia.Spotlight.Common.Interface.Notifications
{
    public class SkipInProductMessageEventArgs : InProductMessageEventArgs
    {
        public SkipInProductMessageEventArgs(InProductMessage message, SkipReason skipReason) : base(message)
        {
            SkipReason = skipReason;
        }

        public SkipReason SkipReason { get; }
    }
}
