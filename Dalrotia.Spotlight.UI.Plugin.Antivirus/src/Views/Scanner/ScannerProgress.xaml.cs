/*
 * Code-behind for the scan progress view, exported to DryIoc, which injects the view model that
 * supplies its bindings.
 */
using DryIocAttributes;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scanner;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Views.Scanner
{
    /// <summary>
    /// Interaction logic for ScannerProgress.xaml
    /// </summary>
    [ExportEx]
    public partial class ScannerProgress : UserControl
    {
        public ScannerProgress(ScannerProgressViewModel viewModel)
        {
            // Assigned before InitializeComponent so that bindings read the view model from the
            // start.
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
