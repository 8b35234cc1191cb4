/*
 * Contract that initializes app instances asynchronously, given the token to act with.
 */
using System.Threading.Tasks;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Initialization.AppInstances
{
    public interface IAppInstanceInitializer
    {
        Task InitializeAppInstancesAsync(OAuthToken token);
    }
}
