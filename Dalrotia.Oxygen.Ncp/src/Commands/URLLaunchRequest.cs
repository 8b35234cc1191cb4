/*
 * Asks for Url to be opened, with an optional UrlLaunchMode (an unset Mode keeps the enum's zero
 * value), the NcpMessageId and a DisplayContext; ReturnType is Nil.
 */
using System;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    public class URLLaunchRequest : MessageBase
    {
        public static readonly Guid MessageId = new Guid("{D1B515A0-13F1-4A46-A54E-001EE9130AE1}");
        public static Type ReturnType => typeof(Nil);

        public URLLaunchRequest()
        {
            Id = MessageId;
        }

        public string Url { get; set; }

        // Optional value indicating how URL should be launched
        public UrlLaunchMode Mode { get; set; }

        public string NcpMessageId { get; set; }

        public DisplayContext DisplayContext { get; set; }
    }
}
