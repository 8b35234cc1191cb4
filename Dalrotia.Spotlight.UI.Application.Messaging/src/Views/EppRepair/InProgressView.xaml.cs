/*
 * Code-behind for the EppRepair in-progress view; the internal constructor builds the XAML content
 * and sets the given view model as its data context.
 */
using Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.EppRepair;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Views.EppRepair
{
    /// <summary>
    /// Interaction logic for InProgressView.xaml
    /// </summary>
    public partial class InProgressView : MessageViewBase
    {
        internal InProgressView(InProgressViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
