/*
 * Contract for the asynchronous setup of a new user's information, given a token.
 */
using System.Threading.Tasks;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Initialization
{
    internal interface IUserInfoInitializer
    {
        Task InitializeNewUserAsync(OAuthToken token);
    }
}
