/*
 * Fetches a URI's response as a string, synchronously or as a Task.
 */
using System;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Common.Utils.Networking
{
    public interface IHttpRequestor
    {
        string GetResponse(Uri requestUri);
        Task<string> GetResponseAsync(Uri requestUri);
    }
}
