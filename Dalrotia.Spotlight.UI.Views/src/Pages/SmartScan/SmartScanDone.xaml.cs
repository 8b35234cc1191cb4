/*
 * Binds the SmartScanDone markup to a SmartScanDoneViewModel supplied by the DryIoc container. The
 * view model is set as data context before InitializeComponent, so the bindings find it from the
 * start.
 */
using DryIocAttributes;
using System.Windows.Controls;
using Dalrotia.Spotlight.Core.Ui.TitleBar;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan;


namespace Dalrotia.Spotlight.UI.Views.Pages.SmartScan
{
    /// <summary>
    /// Interaction logic for SmartScanDone.xaml
    /// </summary>
    [ExportEx]
    public partial class SmartScanDone : UserControl
    {
        public SmartScanDone(SmartScanDoneViewModel dataContext)
        {
            this.DataContext = dataContext;
            InitializeComponent();
        }
    }
}
