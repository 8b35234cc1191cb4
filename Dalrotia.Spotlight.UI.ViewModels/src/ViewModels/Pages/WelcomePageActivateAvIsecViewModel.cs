/*
 * Builds the activation welcome page from the background scanner's findings and records its
 * showings. The constructor reduces the findings to two numbers: the outdated-software count and
 * the number of other supported issue types that have findings. It then fixes the page variant and
 * derives the title, description and icon from it. When the page is shown, the model records the
 * impression and telemetry reports the variant name; the scan command's telemetry key also depends
 * on the variant.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.StartPage.WelcomePage;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.UI.Common.Interface.Settings;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.Helper.SmartScan;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages
{
  [Export]
  [Navigation]
  public class WelcomePageActivateAvIsecViewModel : StartPageViewModel
  {
    private readonly ICommandLineArgs _commandLineArgs;
    private readonly IWelcomePageActivateAvIsecModel _model;
    private readonly PageVariant _pageVariant;
    private readonly IWelcomePageActivateAvIsecLogic _activateAvIsecLogic;
    private readonly IImagePathProvider _imagePathProvider;

    /// <summary>
    /// The page variant, title and icon follow the findings of the last background scan: many
    /// outdated apps give variant One.
    /// </summary>
    public WelcomePageActivateAvIsecViewModel(
      ICurrentUserSettings userSettings,
      INavigationService navigationService,
      ISmartScanFlow smartScanFlow,
      ICommandLineArgs commandLineArgs,
      IWelcomePageActivateAvIsecModel model,
      IWelcomePageActivateAvIsecLogic activateAvIsecLogic,
      IImagePathProvider imagePathProvider,
      IBackgroundScannerServiceClient backgroundScanner)
      : base(userSettings, navigationService, smartScanFlow)
    {
      _commandLineArgs = commandLineArgs;
      _model = model;
      _activateAvIsecLogic = activateAvIsecLogic;
      _imagePathProvider = imagePathProvider;

      // With no findings, the fallback empty list yields 0 outdated apps and 0 other issues, which
      // selects variant Two.
      var findings = GetFindingsForLicense(backgroundScanner.GetFindings().Findings.ValueOr(new List<Finding>()));
      _pageVariant = GetPageVariant(findings.Item1);
      UpdateTitleAndDescription(findings.Item1, findings.Item2);
      UpdateIcon();
    }

    public string Title { get; private set; }

    public string Description { get; private set; }

    public object Icon { get; private set; }

    public override void OnShowView(object previousViewModel)
    {
      _model.SavePageShownEvent();
      // Variation is the enum name, "One" or "Two", whereas the translation keys use its number.
      TelemetryService.ShowScreen(new TelemetryShowScreenArgs
      {
        ViewKey = "WelcomePageActivateAvIsec",
        Variation = _pageVariant.ToString()
      });
      base.OnShowView(previousViewModel);
    }

    public ICommand StartScanCommand =>
      GetCommand(nameof (StartScanCommand), () => StartSmartScan(_pageVariant == PageVariant.One ? "smart_scan_start_scan_from_welcome_activateavisec_one" : "smart_scan_start_scan_from_welcome_activateavisec_two"));

    public ICommand RemindMeLaterCommand => GetCommand(nameof (RemindMeLaterCommand), () =>
    {
      // When started at logon the page calls RemindLaterAndQuit; otherwise it calls
      // SendTelemetryAndGoToDashboard. Both paths use the same telemetry key.
      if (_commandLineArgs.IsShownAtLogon())
        RemindLaterAndQuit("smart_scan_remind_click");
      else
        SendTelemetryAndGoToDashboard("smart_scan_remind_click");
    });

    /// <summary>
    /// Example: 0 or 1 outdated apps give Two; 2 or more give One.
    /// </summary>
    private static PageVariant GetPageVariant(int outdatedApps) => outdatedApps < 2 ? PageVariant.Two : PageVariant.One;

    private void UpdateTitleAndDescription(int outdatedApps, int otherIssues)
    {
      // With variant One and 4 outdated apps, the key WelcomeAVProISECActivationVariant1Title is
      // translated and 4 fills its {0} placeholder.
      Title = string.Format(Translation.Translate(string.Format("WelcomeAVProISECActivationVariant{0}Title", (int) _pageVariant)), outdatedApps);
      // The description shows at least 2: 0 or 1 other issues become 2, while 5 stays 5.
      Description = string.Format(Translation.Translate(string.Format("WelcomeAVProISECActivationVariant{0}Subtitle", (int) _pageVariant)), Math.Max(2, otherIssues));
    }

    private void UpdateIcon()
    {
      Icon = _imagePathProvider.GetImagePath(_pageVariant == PageVariant.One ? "imgSecuritySoftwareUpdaterTile" : "imgRealTimeProtectionWithShield");
    }

    private Tuple<int, int> GetFindingsForLicense(IReadOnlyCollection<Finding> findings)
    {
      List<IssueType> supportedIssueTypes = _activateAvIsecLogic.GetSupportedIssueTypes();
      // Item1 is the outdated-software finding value, or 0 when the license logic does not list
      // that type. Item2 counts issue types, not findings: supported types OutdatedSoftware, A and
      // B with values 7, 3 and 0 give (7, 1).
      return new Tuple<int, int>(supportedIssueTypes.Contains(IssueType.OutdatedSoftware) ? (int) findings.GetValue(IssueType.OutdatedSoftware) : 0, supportedIssueTypes.Count(issueType => issueType != IssueType.OutdatedSoftware && findings.GetValue(issueType) != 0UL));
    }

    private enum PageVariant
    {
      One = 1,
      Two = 2,
    }
  }
}
