/*
 * WPF user control exported to the DryIoc container, which supplies the QuarantineListViewModel
 * used as its bindings' source.
 */
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Quarantine;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Views.Quarantine
{
    [ExportEx]
    public partial class QuarantineList : UserControl
    {
        public QuarantineList(QuarantineListViewModel viewModel)
        {
            // Set first so bindings resolve when InitializeComponent loads the XAML.
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
