/*
 * Contract for starting an install, with a flag to also make the browser default.
 */
namespace Dalrotia.Spotlight.UI.Plugin.SecureBrowser
{
    public interface ISecureBrowserWelcomePageFlow
    {
        void Install(bool setAsDefaultBrowser);
    }
}
