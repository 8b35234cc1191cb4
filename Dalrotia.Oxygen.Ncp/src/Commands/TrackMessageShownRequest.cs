/*
 * Reports that the MtsMessageId message was shown, together with its DisplayContext and extra
 * string Properties.
 */
using System;
using System.Collections.Generic;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    public class TrackMessageShownRequest : MessageBase
    {
        public static readonly Guid MessageId = new Guid("{8C9D9092-A2C1-4829-8BE4-97B47E448C11}");
        public static Type ReturnType => typeof(Nil);

        public TrackMessageShownRequest()
        {
            Id = MessageId;
        }

        public string MtsMessageId { get; set; }
        public DisplayContext DisplayContext { get; set; }
        /// <summary>
        /// Defaults to an empty dictionary, so enumerating it needs no null check unless null is
        /// assigned.
        /// </summary>
        public IReadOnlyDictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
    }
}
