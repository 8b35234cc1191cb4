/*
 * Code-behind for the registration page, exported for DryIoc. Unlike its sibling pages it declares
 * the Reload title-bar action, and its left menu is hidden until terms are accepted. The injected
 * view model is its DataContext.
 */
using System.Windows.Controls;
using Dalrotia.Spotlight.Core.Ui.TitleBar;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Html;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Views.Pages.Html;

[ExportEx]
[PageConfiguration(operations: TitleBarActions.Reload, LeftMenuVisibility.HiddenUntilTermsAccepted)]
public partial class RegisterPage : UserControl
{
    public RegisterPage(RegisterPageViewModel dataContext)
    {
        DataContext = dataContext;
        InitializeComponent();
    }
}
