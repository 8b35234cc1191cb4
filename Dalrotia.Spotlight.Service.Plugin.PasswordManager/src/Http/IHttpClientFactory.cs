using System.Net.Http;

namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.Http
{
    /// <summary>
    /// Gives each caller its own HttpClient.
    /// </summary>
    public interface IHttpClientFactory
    {
        HttpClient Create();
    }
}
