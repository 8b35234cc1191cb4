/*
 * Posts data of any type to a Uri. The token defaults to default(CancellationToken), which is
 * CancellationToken.None, so passing one is optional.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.Core.Telemetry.Burger
{
    interface IHttpClient
    {
        Task<HttpResponseMessage> PostAsync<T>(Uri url, T data, CancellationToken token = default(CancellationToken));
    }
}
