namespace Dalrotia.Spotlight.UI.ViewModels.Commands
{
    /// <summary>
    /// Tab identifiers for the account page.
    /// </summary>
    public static class ShowAccountPageTab
    {
        public const string Plans = "plans-tab";

        public const string Devices = "devices-tab";

        public const string Profile = "profile-tab";
    }
}
