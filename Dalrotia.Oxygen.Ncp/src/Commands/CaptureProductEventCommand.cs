using System;
using Dalrotia.Oxygen.Ncp.Rest.Models;
using Newtonsoft.Json.Linq;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    /// <summary>
    /// Triggers a product event collection/processing.
    /// </summary>
    [Serializable]
    public class CaptureProductEventCommand : MessageBase
    {
        /// <summary>
        /// Fixed identifier; the reply is a ProductEventResponse.
        /// </summary>
        public static readonly Guid MessageId = new Guid("{F03351D4-9FF8-485A-B856-8F862DD8230E}");
        public static Type ReturnType => typeof(ProductEventResponse);

        public CaptureProductEventCommand()
        {
            Id = MessageId;
        }

        /// <summary>
        /// Product event name/ action
        /// </summary>
        public string EventName { get; set; }

        /// <summary>
        /// Optional inbox ID if we need to check subscription before submitting the event.
        /// </summary>
        public string OptionalInboxId { get; set; }

        /// <summary>
        /// Optional additional payload.
        /// </summary>
        public JObject OptionalPayload { get; set; }

        /// <summary>
        /// Optional source of the event.
        /// </summary>
        public string Source { get; set; } = ProductEventRequest.DalrotiaSource;
    }
}
