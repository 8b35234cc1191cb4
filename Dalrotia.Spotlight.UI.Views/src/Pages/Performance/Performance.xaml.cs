/*
 * Code-behind for the performance page, exported for DryIoc. It sets the injected performance view
 * model as DataContext, then loads the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Styles.Controls;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Performance;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Views.Pages.Performance;

[ExportEx]
public partial class Performance : ContainerControl
{
    public Performance(PerformanceViewModel dataContext)
    {
        DataContext = dataContext;

        InitializeComponent();
    }
}
