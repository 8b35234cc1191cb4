/*
 * Code-behind for the smart-scan fixed view, exported for DryIoc. It sets the injected fixed view
 * model as DataContext before loading the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.LansazoSmartScan;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Views.Pages.LansazoSmartScan;

[ExportEx]
public partial class LansazoSmartScanFixed : UserControl
{
    public LansazoSmartScanFixed(LansazoSmartScanFixedViewModel dataContext)
    {
        DataContext = dataContext;
        InitializeComponent();
    }
}
