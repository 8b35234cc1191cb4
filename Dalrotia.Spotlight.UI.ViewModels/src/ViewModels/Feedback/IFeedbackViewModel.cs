namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Feedback
{
    /// <summary>
    /// The feedback dialog, as its pages see it.
    /// </summary>
    public interface IFeedbackViewModel
    {
        void NavigateToDonePage();
    }
}
