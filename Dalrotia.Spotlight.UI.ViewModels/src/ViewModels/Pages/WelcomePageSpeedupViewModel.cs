/*
 * Backs the speedup welcome page. Showing it calls SaveLastPageImpression, which stamps the
 * last-shown time and sets the welcome-page show count to 5. Its single command sends telemetry,
 * then navigates to the dashboard.
 */
using System.ComponentModel.Composition;
using System.Windows.Input;
using Dalrotia.Spotlight.UI.Common.Extensions;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Prism.Commands;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages
{
  [Navigation]
  [ExportEx(null, null)]
  public class WelcomePageSpeedupViewModel : ViewModel
  {
    private readonly IWelcomePageModel _welcomePageModel;

    public WelcomePageSpeedupViewModel(
      IWelcomePageModel welcomePageModel,
      INavigationService navigationService)
    {
      _welcomePageModel = welcomePageModel;
      // The navigation service is captured by the lambda rather than stored in a field.
      ExploreCommand = new DelegateCommand(() =>
      {
        TelemetryService.ButtonClick("show_dashboard_from_speedup_welcome");
        navigationService.NavigateToDashboard();
      });
    }

    public ICommand ExploreCommand { get; }

    public override void OnShowView(object previousViewModel)
    {
      _welcomePageModel.SaveLastPageImpression();
      base.OnShowView(previousViewModel);
    }
  }
}
