/*
 * Backs the firewall welcome page. Showing it enables the firewall feature through the service
 * client and notifies the welcome-page logic with the current user settings, before the base
 * handler runs. Each of the two async commands sends a button-click telemetry key, then dispatches
 * an app command by name and logs any failure instead of letting it escape.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.StartPage.WelcomePage;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Services;
using Dalrotia.Spotlight.UI.Common.AppCommands;
using Dalrotia.Spotlight.UI.Common.Commands;
using Dalrotia.Spotlight.UI.Common.Extensions;
using Dalrotia.Spotlight.UI.Common.Interface.Settings;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages
{
  [Navigation]
  [ExportEx(null, null)]
  public class WelcomePageFirewallViewModel : ViewModel
  {
    private readonly IAppCommandsDispatcher _commandsDispatcher;
    private readonly ILicenseServiceClient _licenseService;
    private readonly IWelcomePageFirewallLogic _firewallWelcomePageLogic;
    private readonly IFirewallServiceClient _firewallServiceClient;
    private readonly ILogger _logger;
    private readonly ICurrentUserSettings _userSettings;

    public WelcomePageFirewallViewModel(
      IAppCommandsDispatcher commandsDispatcher,
      ILicenseServiceClient licenseService,
      IWelcomePageFirewallLogic firewallWelcomePageLogic,
      IFirewallServiceClient firewallServiceClient,
      ICurrentUserSettings userSettings
      )
    {
      _commandsDispatcher = commandsDispatcher;
      _licenseService = licenseService;
      _firewallWelcomePageLogic = firewallWelcomePageLogic;
      _firewallServiceClient = firewallServiceClient;
      _userSettings = userSettings;
      _logger = LoggerFactory.GetLogger<WelcomePageVpnViewModel>(Component.SpotlightApp);
      ExploreCommand = new AsyncCommand(ShowFirewallIntroScreen);
      TryPrimeCommand = new AsyncCommand(ShowTryPrimePage);
    }

    /// <summary>
    /// True only when a license is present and IsPro returns false. A null main license or null
    /// License makes the lifted comparison null == false, which is false, so the banner stays
    /// hidden.
    /// </summary>
    public bool ShowTryPrimeBanner => _licenseService.GetMainLicense()?.License?.IsPro() == false;

    public ICommand ExploreCommand { get; }

    public ICommand TryPrimeCommand { get; }

    public override void OnShowView(object previousViewModel)
    {
      // Both calls run on every showing, ahead of base.OnShowView.
      _firewallServiceClient.EnableFirewallFeature();
      _firewallWelcomePageLogic.OnWelcomePageShown(_userSettings);
      base.OnShowView(previousViewModel);
    }

    private async Task ShowTryPrimePage()
    {
      // Telemetry is sent before the try block, so the click is counted even if the dispatch
      // fails.
      TelemetryService.ButtonClick("show_trial_page_from_firewall_welcome");
      try
      {
        await _commandsDispatcher.DispatchAsync("ShowTrialCommand");
      }
      catch (Exception e)
      {
        // Logged and not rethrown, so the command's task completes without a fault.
        _logger.Error(e, "Failed to show try prime page");
      }
    }

    private async Task ShowFirewallIntroScreen()
    {
      TelemetryService.ButtonClick("show_firewall_page_from_firewall_welcome");
      try
      {
        await _commandsDispatcher.DispatchAsync("ShowFirewallPageCommand");
      }
      catch (Exception e)
      {
        _logger.Error(e, "Failed to show Firewall page");
      }
    }
  }
}
