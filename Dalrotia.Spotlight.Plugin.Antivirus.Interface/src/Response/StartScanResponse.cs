/*
 * Serializable response returning the session id of a started scan, the same kind of key that
 * queue requests use.
 */
using Dalrotia.Spotlight.Common.Interface.Response;
using System;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response
{
    [Serializable]
    public class StartScanResponse : DefaultResponse
    {
        public string ScanSessionId { get; set; }
    }
}
