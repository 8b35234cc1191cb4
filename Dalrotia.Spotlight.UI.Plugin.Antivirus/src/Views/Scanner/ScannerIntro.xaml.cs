/*
 * Code-behind for the scanner intro view, exported to DryIoc, which injects its view model through
 * the constructor.
 */
using DryIocAttributes;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scanner;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Views.Scanner
{
    /// <summary>
    /// Interaction logic for ScannerIntro.xaml
    /// </summary>
    [ExportEx]
    public partial class ScannerIntro : UserControl
    {
        public ScannerIntro(ScannerIntroViewModel dataContext)
        {
            // Set first so that the bindings InitializeComponent creates already have their
            // source.
            DataContext = dataContext;
            InitializeComponent();
        }
    }
}
