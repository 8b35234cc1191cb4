/*
 * WPF user control exported through ExportEx; the container passes in the
 * QuarantineProxyViewModel, which becomes its data context.
 */
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Quarantine;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Views.Quarantine
{
    [ExportEx]
    public partial class QuarantineProxy : UserControl
    {
        public QuarantineProxy(QuarantineProxyViewModel viewModel)
        {
            // Set first, so the XAML bindings see it while InitializeComponent runs.
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
