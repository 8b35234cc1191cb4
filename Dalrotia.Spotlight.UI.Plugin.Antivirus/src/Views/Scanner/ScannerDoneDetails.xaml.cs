/*
 * Code-behind for the scan-done details view, exported to DryIoc, which injects through the
 * constructor the view model behind its XAML bindings.
 */
using DryIocAttributes;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scanner;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Views.Scanner
{
    /// <summary>
    /// Interaction logic for ScannerDoneDetails.xaml
    /// </summary>
    [ExportEx]
    public partial class ScannerDoneDetails : UserControl
    {
        public ScannerDoneDetails(ScannerDoneDetailsViewModel viewModel)
        {
            // Assigned before InitializeComponent so that bindings see the view model when they
            // are first built.
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
