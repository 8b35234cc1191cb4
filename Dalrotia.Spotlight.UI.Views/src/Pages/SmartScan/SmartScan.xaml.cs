/*
 * Binds the smart scan page's markup to a SmartScanViewModel that the DryIoc container passes in
 * through the constructor. It sets the view model as data context before the markup loads.
 */
using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Views.Pages.SmartScan
{
    /// <summary>
    /// Interaction logic for SmartScan.xaml
    /// </summary>
    [DryIocAttributes.ExportEx]
    public partial class SmartScan
    {
        public SmartScan(ViewModels.ViewModels.Pages.SmartScan.SmartScanViewModel dataContext)
        {
            this.DataContext = dataContext;
            InitializeComponent();
        }
    }
}
