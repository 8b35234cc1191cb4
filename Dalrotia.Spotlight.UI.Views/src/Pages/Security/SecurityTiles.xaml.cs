/*
 * Code-behind for the security tiles view, exported for DryIoc. It sets the injected tiles view
 * model as DataContext before loading the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Styles.Controls;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Views.Pages.Security;

[ExportEx]
public partial class SecurityTiles : ContainerControl
{
    public SecurityTiles(SecurityTilesViewModel dataContext)
    {
        DataContext = dataContext;
        InitializeComponent();
    }
}
