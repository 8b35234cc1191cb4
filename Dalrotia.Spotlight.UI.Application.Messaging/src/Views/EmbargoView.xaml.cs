/*
 * Window code-behind that takes the embargo view model and uses it as its data context.
 */
using Dalrotia.Spotlight.UI.Application.Messaging.ViewModels;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Views;

public partial class EmbargoView
{
    internal EmbargoView(EmbargoViewModel viewModel)
    {
        InitializeComponent();

        DataContext = viewModel;
    }
}
