/*
 * Contract for obtaining the permanent token asynchronously; each implementation chooses how.
 */
using System.Threading.Tasks;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Strategies
{
    internal interface IAuthenticationStrategy
    {
        Task<OAuthToken> GetPermanentTokenAsync();
    }
}
