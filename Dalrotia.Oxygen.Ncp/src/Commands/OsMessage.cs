/*
 * Pairs OsMessage, a request with no fields, with Os, which holds platform, version, service pack,
 * country code and language code as plain strings; the constructor fixes the request's Id.
 */
using System;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    [Serializable]
    public class Os
    {
        public string Platform { get; set; }
        public string Version { get; set; }

        public string ServicePack { get; set; }
        public string CountryCode { get; set; }
        public string LanguageCode { get; set; }
    }

    [Serializable]
    public class OsMessage : MessageBase
    {
        public static readonly Guid MessageId = new Guid("{632FF1CC-539A-4A95-B2BA-5F7F874A0541}");

        public static Type ReturnType => typeof(Os);

        public OsMessage()
        {
            Id = MessageId;
        }
    }
}
