using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.IdentityAssistant
{
    /// <summary>
    /// The breach monitor with the breached data of each address kept in the settings.
    /// </summary>
    public interface IBreachMonitorServiceCache
    {
        Task<bool> IsSubscribedAsync(BreachMonitorData data);

        Task<BreachedData> GetBreachedDataAsync(BreachMonitorData data);

        Task<bool> SubscribeAsync();
    }
}
