/*
 * Abstracts HTTP calls addressed by Uri. GET, POST and PUT return a string, POST and PUT send a
 * generic payload, and DELETE returns a bool.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Internal
{
    public interface IHttpClient
    {
        Task<string> GetAsync(Uri url);
        Task<bool> DeleteAsync(Uri url);
        Task<string> PostAsync<T>(Uri url, T data);
        Task<string> PutAsync<T>(Uri url, T data);
    }
}
