/*
 * Code-behind for an HTML upsell page, exported for DryIoc and marked with the Close title-bar
 * action and a left menu hidden until terms are accepted. The injected view model is its
 * DataContext.
 */
using System.Windows.Controls;
using Dalrotia.Spotlight.Core.Ui.TitleBar;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Views.Pages.Html;

[ExportEx]
[PageConfiguration(operations: TitleBarActions.Close, LeftMenuVisibility.HiddenUntilTermsAccepted)]
public partial class OnboardingUpsellPage : UserControl
{
    public OnboardingUpsellPage(IOnboardingUpsellPageViewModel dataContext)
    {
        DataContext = dataContext;
        InitializeComponent();
    }
}
