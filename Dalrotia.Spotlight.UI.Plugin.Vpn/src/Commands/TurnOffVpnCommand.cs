/*
 * Disconnects the VPN through the service client and then shows the VPN page, ignoring the command
 * parameter.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Vpn.Commands
{
  using System;
  using System.Threading.Tasks;
  using Dalrotia.Spotlight.Core.Ui.Commands.AppCommands;
  using Dalrotia.Spotlight.Core.Ui.Navigation;
  using Dalrotia.Spotlight.Plugin.Vpn.Interface.Services;
  using Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels;
  using DryIocAttributes;

  /// <summary>
  /// Represent command turn off VPN.
  /// </summary>
  [ExportEx(typeof(IAppCommand))]
  public class TurnOffVpnCommand : IAppCommand
  {
    private readonly IVpnServiceClient _vpnService;
    private readonly INavigationService _navigationService;

    /// <summary>
    /// Initializes a new instance of the <see cref="TurnOffVpnCommand"/> class.
    /// </summary>
    public TurnOffVpnCommand(IVpnServiceClient vpnService, INavigationService navigationService)
    {
      _vpnService = vpnService;
      _navigationService = navigationService;
    }

    /// <inheritdoc/>
    public string Name => nameof(TurnOffVpnCommand);

    /// <inheritdoc/>
    public async Task ExecuteAsync(string parameter)
    {
      // The current connection status is not checked first, so the disconnect request is sent in
      // every state.
      _vpnService.DisconnectVpn();
      _navigationService.NavigateTo<VpnViewModel>();
      // Both calls above run synchronously, so the returned task is already complete.
      await Task.CompletedTask;
    }
  }
}
