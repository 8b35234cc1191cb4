/*
 * Supplies a new HttpClient to the container through an exported factory method.
 */
using System.Net.Http;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Telemetry.Burger
{
    internal class HttpClientFactory
    {
        [ExportEx(typeof(HttpClient))]
        public HttpClient Create()
        {
            return new HttpClient();
        }
    }
}
