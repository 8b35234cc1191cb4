using Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Services;

namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.IdentityAssistant.Status
{
    /// <summary>
    /// One identity assistant product the status backend reports for the user.
    /// </summary>
    public interface IIdentityAssistantProduct
    {
        ProductEdition Edition { get; }
        SubscriptionStatus Subscription { get; }
        TileAction TileAction { get; }
        string DashboardPath { get; }
    }
}
