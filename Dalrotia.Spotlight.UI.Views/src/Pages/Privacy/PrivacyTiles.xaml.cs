/*
 * Code-behind for the privacy tiles view, exported for DryIoc. It sets the injected tiles view
 * model as DataContext before loading the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Styles.Controls;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Privacy;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Views.Pages.Privacy;

[ExportEx]
public partial class PrivacyTiles : ContainerControl
{
    public PrivacyTiles(PrivacyTilesViewModel dataContext)
    {
        DataContext = dataContext;
        InitializeComponent();
    }
}
