using Dalrotia.Spotlight.UI.Common.Interfaces;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.ViewModels.Helper
{
    /// <summary>
    /// The script bridge of the password manager page.
    /// </summary>
    public interface IPasswordManagerHtmlBridge : IHtmlBridge
    {
    }
}
