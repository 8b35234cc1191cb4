/*
 * Queries license, support and dashboard details of an identity assistant feature, each answer
 * wrapped in a DefaultResponse.
 */
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Services {
    public interface IIdentityAssistantServiceBase {
        DefaultResponse<IdentityAssistLicense> GetLicense();
        DefaultResponse<bool> IsSupported();
        DefaultResponse<string> GetDashboardPath();
        DefaultResponse<TileAction> GetTileAction();
    }

    public enum IdentityAssistLicense {
        None = 0,
        Light = 1,
        Full = 2,
        /// <summary>
        /// Members from Paid on take implicit values counting up from Full, so Paid is 3.
        /// </summary>
        Paid,
        IA1,
        BreachMonitorUnlicensed
    }

    public enum TileAction {
        OpenUpsell,
        OpenDashboard,
        None,
        Dashboard,
        OpenPwmDashboard,
        Redirect
    }
}
