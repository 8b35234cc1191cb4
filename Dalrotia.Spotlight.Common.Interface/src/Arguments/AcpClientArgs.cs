/*
 * Serializable argument classes, each deriving from DefaultArgs, carry one payload apiece: an
 * outgoing Request, a received Response, a subscription target, and a received Notification.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Acp;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    #region Request

    [Serializable]
    public class AcpClientRequestArgs : DefaultArgs
    {
        public Request Request { get; set; }
    }

    #endregion

    #region ResponseReceived

    [Serializable]
    public class AcpClientResponseReceivedArgs : DefaultArgs
    {
        /// <summary>
        /// Written as the qualified name Acp.Response, while Request and Notification are resolved
        /// through the using directive.
        /// </summary>
        public Acp.Response Response { get; set; }
    }

    #endregion

    #region Subscribe

    [Serializable]
    public class AcpClientSubscribeArgs : DefaultArgs
    {
        /// <summary>
        /// Host and Path together name the subscription target, and each stays null until it is
        /// set.
        /// </summary>
        public string Host { get; set; }

        public string Path { get; set; }

        /// <summary>
        /// Same Guid type as AcpClientNotificationReceivedArgs.SubscriptionId, which links a
        /// notification to its subscription.
        /// </summary>
        public Guid SubscriptionId { get; set; }
    }

    #endregion

    #region NotificationReceived

    [Serializable]
    public class AcpClientNotificationReceivedArgs : DefaultArgs
    {
        public Notification Notification { get; set; }

        public Guid SubscriptionId { get; set; }
    }

        #endregion
}
