using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scanner;
using DryIocAttributes;
using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Views.Scanner
{
    /// <summary>
    /// Interaction logic for ScannerDone.xaml
    /// </summary>
    [ExportEx]
    public partial class ScannerDone : UserControl
    {
        /// <summary>
        /// ScannerDone constructor
        /// </summary>
        /// <param name="viewModel">ScannerDoneViewModel</param>
        public ScannerDone(ScannerDoneViewModel viewModel)
        {
            // The result screen binds to the injected view model, which is set before
            // InitializeComponent so the buttons and texts resolve on load.
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
