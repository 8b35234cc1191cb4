/*
 * Code-behind for the smart-scan error view, exported for DryIoc. It sets the injected error view
 * model as DataContext before loading the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.LansazoSmartScan;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Views.Pages.LansazoSmartScan;

[ExportEx]
public partial class LansazoSmartScanError : UserControl
{
    public LansazoSmartScanError(LansazoSmartScanErrorViewModel dataContext)
    {
        DataContext = dataContext;
        InitializeComponent();
    }
}
