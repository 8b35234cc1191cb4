/*
 * Hosts the SmartScanProgress markup and gives it a SmartScanProgressViewModel as data context.
 * The container resolves the view model and injects it when it builds this exported control.
 */
using DryIocAttributes;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Dalrotia.Spotlight.Core.Ui.TitleBar;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan;


namespace Dalrotia.Spotlight.UI.Views.Pages.SmartScan
{
    /// <summary>
    /// Interaction logic for SmartScanProgress.xaml
    /// </summary>
    [ExportEx]
    public partial class SmartScanProgress : UserControl
    {
        public SmartScanProgress(SmartScanProgressViewModel dataContext)
        {
            this.DataContext = dataContext;
            InitializeComponent();
        }
    }
}
