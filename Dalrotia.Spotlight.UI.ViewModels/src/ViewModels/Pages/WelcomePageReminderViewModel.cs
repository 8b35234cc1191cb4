/*
 * Drives the reminder welcome page, whose text variant comes from the experiment service. The
 * constructor picks variant A or B once and fixes the telemetry suffix from it. Title and
 * Description are recomputed from VariantA on every read. In test mode the start-scan command
 * toggles the variant instead of starting a scan.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Common.Interface.Settings;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.Helper.SmartScan;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages
{
  [Export]
  [Navigation]
  public class WelcomePageReminderViewModel : StartPageViewModel
  {
    private readonly IWelcomePageReminderModel _model;
    private readonly ICommandLineArgs _commandLineArgs;
    private readonly string _variant;

    public bool VariantA { get; set; }

    public string Title => Translation.Translate("EgmtWelcomePageTitle" + (VariantA ? "A" : "B"));

    public string Description => Translation.Translate("EgmtWelcomePageDescr" + (VariantA ? "A" : "B"));

    public List<string> Advantages { get; } = new List<string>();

    public WelcomePageReminderViewModel(
      IWelcomePageReminderModel model,
      ICurrentUserSettings userSettings,
      ICommandLineArgs commandLineArgs,
      IExperimentServiceClient experimentService,
      INavigationService navigationService,
      ISmartScanFlow smartScanFlow)
      : base(userSettings, navigationService, smartScanFlow)
    {
      _model = model;
      _commandLineArgs = commandLineArgs;
      // Loads the advantage texts for keys EgmtWelcomePageAdvantage1 to 3.
      for (int index = 1; index <= 3; ++index)
        Advantages.Add(Translation.Translate($"EgmtWelcomePageAdvantage{index}"));
      GetExperimentsResponse experiments = experimentService.GetExperiments();
      // Variant A needs a successful response and an experiment whose id equals spotlightegmt and
      // whose group starts with varianta, both ignoring case. A group of VariantA2 matches; a
      // group of VariantB or a failed call leaves variant B.
      if (experiments.Response == EResponse.Success && experiments.Experiments.Any(item => item.Id.Equals("spotlightegmt", System.StringComparison.OrdinalIgnoreCase) && item.Group.StartsWith("varianta", System.StringComparison.OrdinalIgnoreCase)))
        VariantA = true;
      // Fixed here, so later changes to VariantA alter the texts but not this telemetry suffix.
      _variant = VariantA ? "egmt_a" : "egmt_b";
    }

    public override void OnShowView(object previousViewModel)
    {
      _model.SavePageShownEvent();
      base.OnShowView(previousViewModel);
    }

    public ICommand StartScanCommand => GetCommand("StartScanCommand", () =>
    {
      if (_model.IsTestMode)
      {
        VariantA = !VariantA;
        // Title and Description are computed properties, so their change must be raised by hand
        // for the view to refresh.
        RaisePropertyChanged("VariantA");
        RaisePropertyChanged("Title");
        RaisePropertyChanged("Description");
      }
      else
        StartSmartScan("smart_scan_start_scan_from_welcome_" + _variant);
    });

    public ICommand RemindMeLaterCommand => GetCommand(nameof (RemindMeLaterCommand), () =>
    {
      if (_commandLineArgs.IsShownAtLogon())
        RemindLaterAndQuit("smart_scan_remind_click");
      else
        SendTelemetryAndGoToDashboard("smart_scan_remind_click");
    });
  }
}
