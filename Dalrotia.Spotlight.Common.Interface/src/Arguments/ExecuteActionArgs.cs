/*
 * Asks for a notification action to be executed, paired with an in-product message.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class ExecuteActionArgs : DefaultArgs
    {
        public NotificationAction NotificationAction { get; set; }

        public InProductMessage Message { get; set; }
    }
}
