/*
 * Backs a page offering to turn on VPN. It has two commands, and both call the base class's
 * SendTelemetryAndGoToDashboard, each with its own telemetry key. The turn-on path then also
 * dispatches the app command named "TurnOnVpnCommand" through the injected dispatcher, after that
 * base call has returned.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalrotia.Spotlight.UI.Common.AppCommands;
using Dalrotia.Spotlight.UI.Common.Commands;
using Dalrotia.Spotlight.UI.Common.Interface.Settings;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.UI.ViewModels.Helper.SmartScan;
using DryIocAttributes;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Helper;
using Dalrotia.Spotlight.Core.Ui.Navigation;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages
{
  [Navigation]
  [ExportEx(null, null)]
  public class VpnAfterInstallPageViewModel : AfterInstallPageViewModelBase
  {
    private readonly IAppCommandsDispatcher _appCommandsDispatcher;

    public VpnAfterInstallPageViewModel(
        ICurrentUserSettings userSettings,
        INavigationService navigationService,
        ISmartScanFlow smartScanFlow,
        IAfterInstallPageIsShownIndicator afterInstallPageIsShownIndicator,
        IClock clock,
        IAppCommandsDispatcher appCommandsDispatcher)
        : base(userSettings, navigationService, smartScanFlow, afterInstallPageIsShownIndicator, clock)
    {
      _appCommandsDispatcher = appCommandsDispatcher;
      // AsyncCommand wraps the Task-returning TurnOnVpn, while the decline path is synchronous and
      // uses Prism's DelegateCommand.
      TurnOnCommand = new AsyncCommand(TurnOnVpn);
      NotNowCommand = new Prism.Commands.DelegateCommand(NavigateToDashboard);
    }

    public ICommand TurnOnCommand { get; }

    public ICommand NotNowCommand { get; }

    private async Task TurnOnVpn()
    {
      // Runs before the dispatch, so the telemetry key is sent and the base navigation is invoked
      // even if the dispatch later throws.
      SendTelemetryAndGoToDashboard("vpn_turn_on_from_vpnafterinstall");

      await _appCommandsDispatcher.DispatchAsync("TurnOnVpnCommand");
    }

    private void NavigateToDashboard()
    {
      SendTelemetryAndGoToDashboard("vpn_not_now_click_from_vpnafterinstall");
    }
  }
}
