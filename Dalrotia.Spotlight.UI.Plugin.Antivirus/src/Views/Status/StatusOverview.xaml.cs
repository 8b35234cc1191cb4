/*
 * Status overview view, exported through ExportEx. The injected StatusOverviewViewModel becomes
 * its DataContext before InitializeComponent loads the XAML and creates its bindings.
 */
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Status;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Views.Status
{
    /// <summary>
    /// Interaction logic for StatusOverview.xaml
    /// </summary>
    [ExportEx]
    public partial class StatusOverview
    {
        public StatusOverview(StatusOverviewViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
