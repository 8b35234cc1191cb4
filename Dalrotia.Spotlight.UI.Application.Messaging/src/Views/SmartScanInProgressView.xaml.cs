/*
 * Code-behind for the smart scan in-progress message; the internal constructor loads the XAML
 * content and binds it to the given SmartScanInProgressViewModel through its data context.
 */
using System.Windows;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Application.Messaging.ViewModels;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Views
{
    /// <summary>
    /// Interaction logic for SmartScanInProgressView.xaml
    /// </summary>
    public partial class SmartScanInProgressView : MessageViewBase
    {
        internal SmartScanInProgressView(SmartScanInProgressViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
