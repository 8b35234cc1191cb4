/*
 * Decides from user settings whether to show the firewall welcome page, and receives the same
 * settings once the page has been shown.
 */
using Dalrotia.Spotlight.Common.Utils.Settings;

namespace Dalrotia.Spotlight.Common.Utils.StartPage.WelcomePage
{
    public interface IWelcomePageFirewallLogic
    {
        bool ShouldShowWelcomePage(ISettings userSettings);
        void OnWelcomePageShown(ISettings userSettings);
    }
}
