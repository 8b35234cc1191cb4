/*
 * Wires the result-categories markup to a SmartScanResultCategoriesViewModel injected by the
 * container.
 */
using DryIocAttributes;
using System.Windows.Controls;
using Dalrotia.Spotlight.Core.Ui.TitleBar;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan;


namespace Dalrotia.Spotlight.UI.Views.Pages.SmartScan
{
    /// <summary>
    /// Interaction logic for SmartScanResultCategories.xaml
    /// </summary>
    [ExportEx]
    public partial class SmartScanResultCategories : UserControl
    {
        public SmartScanResultCategories(SmartScanResultCategoriesViewModel dataContext)
        {
            InitializeComponent();
            // Unlike the other pages here, the context is set after InitializeComponent, so
            // bindings first resolve without it and update once it is assigned.
            this.DataContext = dataContext;
        }
    }
}
