namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages
{
    /// <summary>
    /// Records when the welcome (after-install) pages were shown.
    /// </summary>
    public interface IWelcomePageModel
    {
        void SavePageShownEvent();
        void SaveLastPageImpression();
    }

    /// <summary>
    /// Records when the welcome reminder page was shown.
    /// </summary>
    public interface IWelcomePageReminderModel
    {
        bool IsTestMode { get; }
        void SavePageShownEvent();
    }

    /// <summary>
    /// Records when the page asking to activate the antivirus was shown.
    /// </summary>
    public interface IWelcomePageActivateAvIsecModel
    {
        void SavePageShownEvent();
    }
}
