/*
 * Code-behind for the security page, exported for DryIoc. It sets the injected security view model
 * as DataContext before loading the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Styles.Controls;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Views.Pages.Security;

[ExportEx]
public partial class Security : ContainerControl
{
    public Security(SecurityViewModel dataContext)
    {
        DataContext = dataContext;
        InitializeComponent();
    }
}
