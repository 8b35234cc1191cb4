/*
 * Carries one MCRecordData in Data to be saved; the constructor stamps the fixed MessageId into
 * Id, and ReturnType is Nil.
 */
using System;
using Dalrotia.Oxygen.Ncp.Db;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    [Serializable]
    public class SaveMessage : MessageBase
    {
        public static readonly Guid MessageId = new Guid("{88C51E61-99CC-4972-B934-1C377E1579BA}");
        public static Type ReturnType => typeof(Nil);

        public SaveMessage()
        {
            Id = MessageId;
        }

        public MCRecordData Data { get; set; }
    }
}
