using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.SmartScanFindings;
using DryIocAttributes;
using System.Windows;
using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Views.Pages.SmartScan
{
    /// <summary>
    ///     Displays the result of the smart scan in sub categories.
    /// </summary>
    [ExportEx]
    public partial class SmartScanResultSubCategories
    {
        /// <summary>
        ///     Displays the result of the smart scan in sub categories.
        /// </summary>
        public SmartScanResultSubCategories(SmartScanResultSubCategoriesViewModel dataContext)
        {
            // The view model is assigned before InitializeComponent, so bindings in the XAML
            // resolve against it as they are created.
            DataContext = dataContext;
            InitializeComponent();
        }
    }
}
