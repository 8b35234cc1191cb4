/*
 * Offers the ShowVpnPage command-line action and an app command that open the VPN page. It first
 * goes to the dashboard and then to the VPN view model, and both navigation steps run inside a
 * single call on the UI thread dispatcher.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Vpn.Commands
{
  using System.Threading.Tasks;
  using Dalrotia.Spotlight.Common.Interface.CommandLine;
  using Dalrotia.Spotlight.Core.Ui.Commands.AppCommands;
  using Dalrotia.Spotlight.Core.Ui.Navigation;
  using Dalrotia.Spotlight.UI.Common.CommandLineActions;
  using Dalrotia.Spotlight.UI.Common.ViewModels;
  using Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels;
  using DryIocAttributes;

  /// <summary>
  ///   Represent show VPN page command.
  /// </summary>
  [ExportEx(typeof(IAppCommand))]
  [ExportEx(typeof(ICommandLineAction))]
  public class ShowVpnPageCommand : IAppCommand, ICommandLineAction
  {
    private readonly INavigationService _navigationService;
    private readonly IUiThreadDispatcher _dispatcher;

    /// <summary>
    ///   Initializes a new instance of the <see cref="ShowVpnPageCommand"/> class.
    /// </summary>
    public ShowVpnPageCommand(INavigationService navigationService, IUiThreadDispatcher dispatcher)
    {
      _navigationService = navigationService;
      _dispatcher = dispatcher;
    }

    /// <inheritdoc/>
    public string Name => "ShowVpnPageCommand";

    /// <inheritdoc/>
    public CommandLineActionId ActionId => CommandLineActionId.ShowVpnPage;

    /// <inheritdoc/>
    public async Task ExecuteAsync(string parameter)
    {
      // Navigation goes through the dispatcher so that the page can be driven from a caller that
      // is not on the UI thread.
      _dispatcher.Invoke(() =>
      {
        // The dashboard is opened first, so the VPN page is reached through the dashboard and not
        // from whatever page was showing.
        _navigationService.NavigateToDashboard();
        _navigationService.NavigateTo<VpnViewModel>();
      });

      // The parameter is ignored. Awaiting a completed task does no asynchronous work.
      await Task.CompletedTask;
    }
  }
}
