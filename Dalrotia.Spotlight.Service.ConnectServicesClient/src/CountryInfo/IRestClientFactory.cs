/*
 * Creates IRestClient instances on demand, taking no arguments for each one.
 */
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.CountryInfo
{
    internal interface IRestClientFactory
    {
        IRestClient Create();
    }
}
