// Replaces Prism.Wpf's MvvmHelpers (Prism.Common): runs an action on a view and on its view model (DataContext) where they implement T.
using System;
using System.Windows;

namespace Prism.Common
{
    public static class MvvmHelpers
    {
        public static void ViewAndViewModelAction<T>(object view, Action<T> action) where T : class
        {
            if (view is T viewAsT)
                action(viewAsT);

            if (view is FrameworkElement element && element.DataContext is T viewModel && !ReferenceEquals(viewModel, view))
                action(viewModel);
        }
    }
}
