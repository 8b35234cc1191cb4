/*
 * The DryIoc container builds this exported control with a SmartScanFixingViewModel. That view
 * model becomes the data context, assigned ahead of InitializeComponent so the markup's bindings
 * resolve against it.
 */
using DryIocAttributes;
using System.Windows.Controls;
using Dalrotia.Spotlight.Core.Ui.TitleBar;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan;


namespace Dalrotia.Spotlight.UI.Views.Pages.SmartScan
{
    /// <summary>
    /// Interaction logic for SmartScanFixing.xaml
    /// </summary>
    [ExportEx]
    public partial class SmartScanFixing : UserControl
    {
        public SmartScanFixing(SmartScanFixingViewModel dataContext)
        {
            this.DataContext = dataContext;
            InitializeComponent();
        }

    }
}
