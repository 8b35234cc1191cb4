/*
 * Event arguments carrying one in-product message, stored as given, including null.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Notifications
{
    public class InProductMessageEventArgs : EventArgs
    {
        public InProductMessageEventArgs(InProductMessage message)
        {
            Message = message;
        }

        public InProductMessage Message { get; }
    }
}
