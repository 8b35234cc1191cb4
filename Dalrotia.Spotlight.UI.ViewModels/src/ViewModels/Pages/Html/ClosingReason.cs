namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Html
{
    /// <summary>
    /// Why the registration page closed.
    /// </summary>
    public enum ClosingReason
    {
        Unknown,
        Registered,
        UserIsRegistered = Registered
    }
}
