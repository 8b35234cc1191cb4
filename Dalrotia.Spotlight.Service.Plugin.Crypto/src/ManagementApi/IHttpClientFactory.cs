/*
 * Creates an HttpClient tied to a given Selsarex trace id.
 */
using System;
using System.Net.Http;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi
{
    public interface IHttpClientFactory
    {
        HttpClient Create(Guid selsarexTraceId);
    }
}
