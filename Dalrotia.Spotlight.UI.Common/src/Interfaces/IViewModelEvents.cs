using Dalrotia.Spotlight.Core.Ui.Foundation;

namespace Dalrotia.Spotlight.UI.Common.Interfaces
{
    public interface IViewModelEvents : IViewModel
    {
        /// <summary>
        /// This event will occur before the view's DataContext will be changed
        /// </summary>
        void OnShowView(object? previousViewModel);

        /// <summary>
        /// This is the first call that gets fired off prior to showing the new view, and before the Content hiding/cleanup has taken place
        /// </summary>
        /// <param name="newViewModel">The view model that's going to get displayed next</param>
        void OnStartHidingView(object? newViewModel);

        event HidingCompleteHandler HidingComplete;

        void OnViewIsShown();

        void OnShutdown();
    }


    /// <summary>
    /// Carries both models so the handler can finish the switch from old to new.
    /// </summary>
    public delegate void HidingCompleteHandler(IViewModelEvents newViewModel, IViewModelEvents oldViewModel);
}
