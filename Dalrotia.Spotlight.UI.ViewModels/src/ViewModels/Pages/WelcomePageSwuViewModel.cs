/*
 * Backs the software-updater welcome page; each showing increments the welcome-page show count
 * through SavePageShownEvent. The explore command passes the intro-screen work to the task
 * runner's StartOnThreadPoolThread. That work sends telemetry, dispatches the intro-page app
 * command by name and logs any failure.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Common.AppCommands;
using Dalrotia.Spotlight.UI.Common.Extensions;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using DryIocAttributes;
using Prism.Commands;
using Serilog;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages
{
  [Navigation]
  [ExportEx(null, null)]
  public class WelcomePageSwuViewModel : ViewModel
  {
    private readonly IWelcomePageModel _welcomePageModel;
    private readonly IAppCommandsDispatcher _commandsDispatcher;
    private const string ShowSwuIntroScreenCommandName = "ShowSoftwareUpdaterIntroPageCommand";
    private readonly ILogger _logger = LoggerFactory.GetLogger<WelcomePageSwuViewModel>(Component.SpotlightApp);

    public WelcomePageSwuViewModel(
      IWelcomePageModel welcomePageModel,
      IAppCommandsDispatcher commandsDispatcher,
      ITaskRunner taskRunner)
    {
      _welcomePageModel = welcomePageModel;
      _commandsDispatcher = commandsDispatcher;
      ExploreCommand = new DelegateCommand(() =>
      {
        // The delegate only starts the local async function and returns. The DelegateCommand never
        // awaits it, so errors are handled inside ShowSwuIntroScreen.
        async Task Act() => await ShowSwuIntroScreen();
        taskRunner.StartOnThreadPoolThread(Act);
      });
    }

    public ICommand ExploreCommand { get; }

    public override void OnShowView(object previousViewModel)
    {
      _welcomePageModel.SavePageShownEvent();
      base.OnShowView(previousViewModel);
    }

    private async Task ShowSwuIntroScreen()
    {
      TelemetryService.ButtonClick("show_swu_intro_screen_from_swu_welcome");
      try
      {
        await _commandsDispatcher.DispatchAsync(ShowSwuIntroScreenCommandName);
      }
      catch (Exception e)
      {
        // Logged without rethrowing, so the started task ends without a fault.
        _logger.Error(e, "Failed to show Software Updater intro screen");
      }
    }
  }
}
