namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.ViewModels
{
    /// <summary>
    /// The identity assistant page, which hosts the identity assistant's own pages.
    /// </summary>
    public interface IIdentityAssistantViewModel
    {
    }
}
