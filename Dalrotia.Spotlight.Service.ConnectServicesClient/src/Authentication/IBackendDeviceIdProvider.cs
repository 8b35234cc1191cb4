/*
 * Contract for the backend device id, either fetched asynchronously or read from a given token;
 * both return a Maybe that may be empty.
 */
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Strategies;
using Dalrotia.Spotlight.Service.ConnectServicesClient.DataObjects;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication
{
    public interface IBackendDeviceIdProvider
    {
        Task<Maybe<string>> GetDeviceIdAsync();

        Maybe<string> ExtractDeviceId(OAuthToken token);
    }
}
