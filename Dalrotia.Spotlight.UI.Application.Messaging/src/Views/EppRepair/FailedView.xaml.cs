/*
 * Code-behind for the EppRepair failure view: it loads the XAML content and uses the given
 * FailedViewModel as its data context.
 */
using Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.EppRepair;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Views.EppRepair
{
    /// <summary>
	/// Interaction logic for FailedView.xaml
	/// </summary>
	public partial class FailedView : MessageViewBase
    {
        internal FailedView(FailedViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
