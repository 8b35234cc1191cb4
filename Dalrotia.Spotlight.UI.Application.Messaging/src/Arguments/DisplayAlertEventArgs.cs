using System;
using Dalrotia.Common.Guards;
using Dalrotia.Oxygen.Ncp.Bridge.Api;
using Newtonsoft.Json.Linq;
using Dalrotia.Oxygen.Ncp.Bridge.Api.Alert;
using Dalrotia.Spotlight.UI.Application.Messaging.Logic;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Arguments
{
    /// <summary>
    ///     The event args of the display alert event.
    /// </summary>
    public class DisplayAlertEventArgs : EventArgs
    {
        /// <summary>
        /// Unlike CloseAlertEventArgs, the message id is not validated here.
        /// </summary>
        public DisplayAlertEventArgs(string messageId, JObject optionalTelemetry, NcpAlertPosition position,
            AlertWindowStyle windowStyle)
        {
            MessageId = messageId;
            OptionalTelemetry = optionalTelemetry;
            Position = position;
            WindowStyle = windowStyle;
        }

        public string MessageId { get; }

        public NcpAlertPosition Position { get; }

        public AlertWindowStyle WindowStyle { get; }

        /// <summary>
        ///     NCP optional telemetry is telemetry that is not send at the end of the message flow.
        /// </summary>
        public JObject OptionalTelemetry { get; }

        /// <summary>
        ///     The NCP result of the display alert operation.
        /// </summary>
        public Status Result { get; set; }
    }
}
