/*
 * Extends an in-product message with a settable Uri string, serialized alongside the base members
 * and not checked as a URI.
 */
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Common.Interface.Notifications
{
    [DataContract]
    public class EmulatedInProductMessage : InProductMessage
    {
        public EmulatedInProductMessage(Trigger trigger)
            : base(trigger)
        {
        }

        [DataMember]
        public string Uri { get; set; }
    }
}
