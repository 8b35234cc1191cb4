namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages
{
    /// <summary>
    /// Sends the desktop-to-mobile email with the app links.
    /// </summary>
    public interface IDesktop2MobileEmail
    {
        void Send(string email);
    }
}
