/*
 * Messages exchanged with the Ncp layer: a request to send a command message, a notice wrapping
 * MessageUpdatedEventArgs, and closed, shown and telemetry notices. The closed, shown and
 * telemetry notices derive from ApplicationStateAwareArgs, so each can also report the application
 * state. Closed and shown notices identify the message by its Mts message Id and its
 * DisplayContext, and shown notices add string telemetry properties.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Oxygen.Ncp;
using Dalrotia.Oxygen.Ncp.Commands;

#pragma warning disable 1591

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    #region SendCommandEventArgs

    [Serializable]
    public class NcpSendCommandArgs : DefaultArgs
    {
        public MessageBase Message { get; set; }
    }

    #endregion

    #region UpdatedEventArgs

    [Serializable]
    public class NcpMessageUpdatedEventArgs : DefaultArgs
    {
        public MessageUpdatedEventArgs Data { get; set; }
    }

    #endregion

    #region MessageClosedArgs

    [Serializable]
    public class NcpMessageClosedArgs : ApplicationStateAwareArgs
    {
        public string MtsMessageId { get; set; }

        public DisplayContext DisplayContext { get; set; }

                public Notifications.CloseReason CloseReason { get; set; }
    }

    #endregion NcpMessageClosedArgs

    #region MessageShownArgs

    [Serializable]
    public class NcpMessageShownArgs : ApplicationStateAwareArgs
    {
        public string MtsMessageId { get; set; }

                public DisplayContext DisplayContext { get; set; }

        public IReadOnlyDictionary<string, string> TelemetryProperties { get; set; }
    }

    #endregion NcpMessageShownArgs

    #region TelemetrArgs

    [Serializable]
    public sealed class NcpTelemetryArgs : ApplicationStateAwareArgs
    {
        /// <summary>
        /// Named MessageId here, while the closed and shown notices use MtsMessageId.
        /// </summary>
        public string MessageId { get; set; }

                        public string EventType { get; set; }

                        public string ErrorText { get; set; }
    }

    #endregion
}
