/*
 * Gives the result-overview markup its SmartScanResultOverviewViewModel, which the DryIoc
 * container injects when it creates this exported control.
 */
using DryIocAttributes;
using System.Windows.Controls;
using Dalrotia.Spotlight.Core.Ui.TitleBar;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan;


namespace Dalrotia.Spotlight.UI.Views.Pages.SmartScan
{
    /// <summary>
    /// Interaction logic for SmartScanResultOverview.xaml
    /// </summary>
    [ExportEx]
    public partial class SmartScanResultOverview : UserControl
    {
        public SmartScanResultOverview(SmartScanResultOverviewViewModel dataContext)
        {
            // Set before the markup loads, so its bindings find the view model at once.
            this.DataContext = dataContext;
            InitializeComponent();
        }
    }
}
