using System.Net.Http;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.Http
{
    [ExportEx(typeof(IHttpClientFactory))]
    internal sealed class HttpClientFactory : IHttpClientFactory
    {
        public HttpClient Create() => new HttpClient();
    }
}
