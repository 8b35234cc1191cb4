using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.IdentityAssistant
{
    /// <summary>
    /// The breach monitor backend, called with the user's access token.
    /// </summary>
    public interface IBreachMonitorService
    {
        Task<bool> IsSubscribedAsync(BreachMonitorData data, string accessToken);

        Task<BreachedData> GetBreachedDataAsync(BreachMonitorData data, string accessToken);

        Task<bool> SubscribeUserToBreachMonitorAsync(BreachMonitorData data, string accessToken);

        Task<bool> UnsubscribeUserFromBreachMonitorAsync(BreachMonitorData data, string accessToken);
    }
}
