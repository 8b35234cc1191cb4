/*
 * Navigation between page view models. The NavigateTo overloads take a page type, a page instance,
 * an animation or both, and return the page. The service also goes back, to the main page or to
 * the dashboard, tracks the current view key, and registers a back action through a disposable
 * handle.
 */
using System;
using Dalrotia.Spotlight.Core.Ui.Animations;
using Dalrotia.Spotlight.Core.Ui.Foundation;

namespace Dalrotia.Spotlight.Core.Ui.Navigation
{
    public interface INavigationService
    {
        string CurrentViewKey { get; }
        T NavigateTo<T>() where T : class, IViewModel;
        T NavigateTo<T>(T page) where T : class, IViewModel;
        T NavigateTo<T>(IAnimation animation) where T : class, IViewModel;
        T NavigateTo<T>(T page, IAnimation animation) where T : class, IViewModel;
        void NavigateBack();
        void NavigateToMainPage();
        void NavigateToDashboard();
        void SetDashboardAsCurrentView();
        IDisposable RegisterNavigateBack(Action navigateBack);
        bool IsNavigateBackRegistered();
        void UpdateCurrentViewKey(string viewKey);
    }
}
