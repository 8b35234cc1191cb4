/*
 * View model for a welcome page that offers to install a secure browser, with a checkbox for
 * making it the default browser. Each time the page is shown, it records when it was shown,
 * increments a show counter in the user's behavior settings and pushes its own window close
 * strategy. Hiding the page pops that same strategy. Install sends click telemetry and hands the
 * checkbox state to the install flow. Not now sends telemetry and returns to the dashboard, and
 * the agreement link command opens either the privacy page or the EULA.
 */
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.Core.Ui.Windows.MainWindow;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using System.Windows.Input;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using DryIoc;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Prism.Commands;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.UI.Common.Interface.Settings;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Plugin.SecureBrowser;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.Helper.SmartScan;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainWindow.CloseStrategies;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Core.Ui.Windows;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages
{
  /// <summary>
  /// Registered twice: under the key "WelcomePageDalrotiaSecureBrowser" as a StartPageViewModel,
  /// and as its own concrete type.
  /// </summary>
  [ExportEx("WelcomePageDalrotiaSecureBrowser", typeof(StartPageViewModel))]
  [ExportEx(typeof(WelcomePageDalrotiaSecureBrowserViewModel))]
  [Navigation]
  internal sealed class WelcomePageDalrotiaSecureBrowserViewModel : StartPageViewModel
  {
    private readonly ICurrentUserSettings _userSettings;
    private readonly IMainWindowModel _mainWindowModel;
    private readonly ISecureBrowserWelcomePageFlow _installFlow;
    private readonly IProductUrlManager _productUrlManager;
    private readonly IClock _clock;
    /// <summary>
    /// Created once per view model from the factory key and reused on every show and hide, so each
    /// pop is given the instance that was pushed.
    /// </summary>
    private readonly NotificationWindowCloseStrategy _windowCloseStrategy;
    private bool _setAsDefaultBrowser;

    public bool SetAsDefaultBrowser
    {
      get => _setAsDefaultBrowser;
      set => SetProperty(ref _setAsDefaultBrowser, value);
    }

    public ICommand OpenSecureBrowserAgreementLinkCommand =>
      GetCommand<object>(nameof (OpenSecureBrowserAgreementLinkCommand), o =>
      {
        // A null parameter is treated as 0 and opens the EULA; only 1 opens the privacy page. A
        // non-int parameter throws on unboxing.
        if ((int) (o ?? 0) == 1)
          _productUrlManager.OpenPrivacy();
        else
          _productUrlManager.OpenEula();
      });

    /// <summary>
    /// Created once in the constructor, so each read returns the same command instance, unlike the
    /// agreement link command, which is fetched through GetCommand by name.
    /// </summary>
    public ICommand InstallCommand { get; }

    public ICommand NotNowCommand { get; }

    public WelcomePageDalrotiaSecureBrowserViewModel(
      ICurrentUserSettings userSettings,
      INavigationService navigationService,
      ISmartScanFlow smartScanFlow,
      IMainWindowModel mainWindowModel,
      IFactory<string, NotificationWindowCloseStrategy> closeStrategyFactory,
      ISecureBrowserWelcomePageFlow installFlow,
      IProductUrlManager productUrlManager,
      IClock clock)
      : base(userSettings, navigationService, smartScanFlow)
    {
      _userSettings = userSettings;
      _mainWindowModel = mainWindowModel;
      _installFlow = installFlow;
      _productUrlManager = productUrlManager;
      _clock = clock;
      _windowCloseStrategy = closeStrategyFactory.Create("avirasecurebrowserpromo_closed");
      // Setting as default browser is preselected.
      _setAsDefaultBrowser = true;
      NotNowCommand = new DelegateCommand(NotNow);
      InstallCommand = new DelegateCommand(Install);
    }

    public override void OnShowView(object previousViewModel)
    {
      // The timestamp comes from the injected clock in UTC and is written before the counter is
      // updated.
      _userSettings.Write(SettingsSections.Behavior, "WelcomePageDalrotiaSecureBrowserLastShown", _clock.UtcNow);
      // This counter has no upper-bound guard, unlike the uint counters in the other models.
      int count = _userSettings.Read<int>(SettingsSections.Behavior, "WelcomePageDalrotiaSecureBrowserCounter", 0);
      // The pre-increment stores the new value, so the first show reads the default 0 and writes
      // 1.
      _userSettings.Write(SettingsSections.Behavior, "WelcomePageDalrotiaSecureBrowserCounter", ++count);
      // The close strategy pushed here must be popped in OnStartHidingView with the same instance,
      // so the stack stays balanced across shows and hides.
      _mainWindowModel.PushCloseStrategy(_windowCloseStrategy);
      // The base handler runs only after the settings writes and the close strategy push.
      base.OnShowView(previousViewModel);
    }

    public override void OnStartHidingView(object newViewModel)
    {
      // Popped before the base hiding logic runs.
      _mainWindowModel.PopCloseStrategy(_windowCloseStrategy);
      base.OnStartHidingView(newViewModel);
    }

    private void Install()
    {
      TelemetryService.ButtonClick(new TelemetryButtonClickArgs
      {
        ButtonName = "avirasecurebrowserpromo_install"
      });
      // The current checkbox state is passed at click time.
      _installFlow.Install(_setAsDefaultBrowser);
    }

    /// <summary>
    /// Goes through the base helper, which sends this button name and then navigates to the
    /// dashboard.
    /// </summary>
    private void NotNow() => SendTelemetryAndGoToDashboard("avirasecurebrowserpromo_notnow");
  }
}
