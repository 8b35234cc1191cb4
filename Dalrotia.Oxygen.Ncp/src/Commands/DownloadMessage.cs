/*
 * Carries a FileStorage payload in Data together with Password and Salt strings; the constructor
 * sets Id to the fixed MessageId, and ReturnType is Nil.
 */
using System;
using Dalrotia.Oxygen.Ncp.Db;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    [Serializable]
    public class DownloadMessage : MessageBase
    {
        public static readonly Guid MessageId = new Guid("{931628F5-0BD7-4DDB-869C-3F734EE21D5D}");
        public static Type ReturnType => typeof(Nil);

        public DownloadMessage()
        {
            Id = MessageId;
        }

        public FileStorage Data { get; set; }
        public string Password { get; set; }
        public string Salt { get; set; }
    }
}
