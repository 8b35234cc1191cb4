using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.Authentication
{
    public interface IAcpAuthenticationService
    {
        /// <summary>
        /// A valid access token of the connect services, fetched again when the held one expired.
        /// </summary>
        Task<string> GetNewAccessTokenAsync();
    }
}
