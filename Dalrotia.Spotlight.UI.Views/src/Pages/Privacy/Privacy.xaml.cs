/*
 * Code-behind for the privacy page, exported for DryIoc. It sets the injected privacy view model
 * as DataContext before loading the XAML.
 */
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Styles.Controls;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Privacy;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Views.Pages.Privacy;

[ExportEx]
public partial class Privacy : ContainerControl
{
    public Privacy(PrivacyViewModel dataContext)
    {
        DataContext = dataContext;
        InitializeComponent();
    }
}
