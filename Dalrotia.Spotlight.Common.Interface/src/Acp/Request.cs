/*
 * Outgoing request naming a host, a path and a JSON payload string; the main constructor gives
 * each new request a fresh GUID string as its Id.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Acp
{
    public class Request
    {
        public Request(string host, string path, string payloadJson)
        {
            Id = Guid.NewGuid().ToString();
            Host = host;
            Path = path;
            PayloadJson = payloadJson;
        }

        /// <summary>
        /// Parameterless constructor leaves Id and every other property null, for code that fills
        /// properties itself.
        /// </summary>
        public Request()
        {
        }

        public string Id { get; set; }
        public string Host { get; set; }
        public string Path { get; set; }
        public string PayloadJson { get; set; }
    }
}
