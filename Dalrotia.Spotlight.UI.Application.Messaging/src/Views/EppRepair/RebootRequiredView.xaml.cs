/*
 * Code-behind for the EppRepair reboot-required view; the internal constructor builds the XAML
 * content and sets the given view model as its data context.
 */
using Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.EppRepair;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Views.EppRepair
{
    /// <summary>
	/// Interaction logic for RebootRequiredView.xaml
	/// </summary>
	public partial class RebootRequiredView : MessageViewBase
    {
        internal RebootRequiredView(RebootRequiredViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
