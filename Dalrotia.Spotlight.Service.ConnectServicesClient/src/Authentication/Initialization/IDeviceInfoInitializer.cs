/*
 * Contract with separate asynchronous paths for initializing a new device and updating an existing
 * one, each given a token.
 */
using System.Threading.Tasks;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Initialization
{
    internal interface IDeviceInfoInitializer
    {
        Task InitializeNewDeviceAsync(OAuthToken token);
        Task UpdateExistingDeviceAsync(OAuthToken token);
    }
}
