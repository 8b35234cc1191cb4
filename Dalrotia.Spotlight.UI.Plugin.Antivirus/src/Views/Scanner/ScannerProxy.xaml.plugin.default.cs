/*
 * WPF user control exported to the DryIoc container, which injects the ScannerProxyViewModel that
 * serves as its data context.
 */
using System.Windows.Controls;
using DryIocAttributes;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scanner;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Views.Scanner
{
    [ExportEx]
    public partial class ScannerProxy : UserControl
    {
        public ScannerProxy(ScannerProxyViewModel viewModel)
        {
            // Set before InitializeComponent so the XAML bindings find the view model while
            // loading.
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
