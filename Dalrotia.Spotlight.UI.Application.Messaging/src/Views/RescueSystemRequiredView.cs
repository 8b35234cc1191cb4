/*
 * Window code-behind that uses the view model as its data context, minimizes from a routed event
 * and drags the window on left mouse down.
 */
using System.Windows;
using Dalrotia.Spotlight.UI.Application.Messaging.ViewModels;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Views;

public partial class RescueSystemRequiredView
{
    internal RescueSystemRequiredView(RescueSystemRequiredViewModel viewModel)
    {
        InitializeComponent();

        DataContext = viewModel;
    }

    private void MinimizeWindow(object sender, RoutedEventArgs e)
    {
        WindowState = WindowState.Minimized;
    }

    private void OnWindowMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
        {
            // DragMove throws unless the left button is down, hence the button check.
            DragMove();
        }
    }
}
