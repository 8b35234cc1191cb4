using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.IdentityAssistant
{
    /// <summary>
    /// The breach monitor for the user's own e-mail address.
    /// </summary>
    public interface IBreachMonitorServiceWrapper
    {
        Task<bool> IsSubscribedAsync();

        Task<bool> SubscribeAsync();

        Task<bool> UnsubscribeAsync();
    }
}
