/*
 * Code-behind for the smart-scan progress view, exported for DryIoc. It sets the injected progress
 * view model as DataContext before loading the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.LansazoSmartScan;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Views.Pages.LansazoSmartScan;

[ExportEx]
public partial class LansazoSmartScanProgress : UserControl
{
    public LansazoSmartScanProgress(LansazoSmartScanProgressViewModel dataContext)
    {
        DataContext = dataContext;
        InitializeComponent();
    }
}
