/*
 * Code-behind for the performance tiles view, exported for DryIoc. It sets the injected tiles view
 * model as DataContext, then loads the XAML.
 */
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Styles.Controls;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Performance;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Views.Pages.Performance;

[ExportEx]
public partial class PerformanceTiles : ContainerControl
{
    public PerformanceTiles(PerformanceTilesViewModel dataContext)
    {
        DataContext = dataContext;

        InitializeComponent();
    }
}
