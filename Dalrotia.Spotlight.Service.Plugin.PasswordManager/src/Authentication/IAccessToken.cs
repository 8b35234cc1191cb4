using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.Authentication
{
    /// <summary>
    /// The access token the identity backends take as bearer.
    /// </summary>
    public interface IAccessToken
    {
        Task<string> GetAsync();
    }
}
