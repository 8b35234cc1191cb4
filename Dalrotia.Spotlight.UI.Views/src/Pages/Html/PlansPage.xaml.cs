/*
 * Code-behind for the plans page, exported for DryIoc, with no page configuration attribute. It
 * sets the injected view model as DataContext, then loads the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Styles.Controls;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Html;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Views.Pages.Html;

[ExportEx]
public partial class PlansPage : ContainerControl
{
    public PlansPage(PlansPageViewModel dataContext)
    {
        DataContext = dataContext;
        InitializeComponent();
    }
}
