/*
 * Code-behind for an HTML page view, exported for DryIoc and marked with a page configuration of
 * the Close title-bar action and a left menu hidden until terms are accepted. The injected view
 * model becomes its DataContext.
 */
using Dalrotia.Spotlight.Core.Ui.TitleBar;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Styles.Controls;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Views.Pages.Html;

[ExportEx]
[PageConfiguration(operations: TitleBarActions.Close, LeftMenuVisibility.HiddenUntilTermsAccepted)]
public partial class LoginToReactivateLicensePage : ContainerControl
{
    public LoginToReactivateLicensePage(ILoginToReactivateLicensePageViewModel dataContext)
    {
        // The view model is assigned before InitializeComponent, so it is already in place when
        // the XAML content is built.
        DataContext = dataContext;
        InitializeComponent();
    }
}
