/*
 * Identity assistant operations: availability and license checks, the tile action, and opening the
 * web dashboard.
 */
using Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Services;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.IdentityAssistant
{
    public interface IIdentityAssistantLogic
    {
        bool IsAvailable();
        bool HasLicense();
        TileAction GetTileAction();
        void OpenWebDashboard();
    }
}
