/*
 * Turns the VPN on only when the VPN app is installed. It skips the connect step when trade
 * compliance for the connect feature is Blocked, or when the service already reports Connected or
 * Connecting. Otherwise it records a telemetry connect event and asks the service to connect. It
 * then shows the VPN page. The compliance status is a reactive property obtained once in the
 * constructor and released in Dispose, so each execution reads its current value.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Vpn.Commands
{
  using System;
  using System.Threading.Tasks;
  using Dalrotia.Spotlight.Common.Interface.Arguments;
  using Dalrotia.Spotlight.Common.Interface.Feature;
  using Dalrotia.Spotlight.Common.Interface.Services;
  using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance;
  using Dalrotia.Spotlight.Common.Utils.Vpn;
  using Dalrotia.Spotlight.Core.Reactive;
  using Dalrotia.Spotlight.Core.Ui.Commands.AppCommands;
  using Dalrotia.Spotlight.Core.Ui.Navigation;
  using Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments;
  using Dalrotia.Spotlight.Plugin.Vpn.Interface.Services;
  using Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels;
  using DryIocAttributes;

  /// <summary>
  /// Represent command turn on VPN.
  /// </summary>
  [ExportEx(typeof(IAppCommand))]
  public sealed class TurnOnVpnCommand : IAppCommand, IDisposable
  {
    private readonly INavigationService _navigationService;
    private readonly IVpnApp _vpnApp;
    private readonly ITelemetryServiceClient _telemetry;
    private readonly IVpnServiceClient _vpnService;
    /// <summary>
    /// This command owns the property for VpnFeature.Connect, and Dispose releases it.
    /// </summary>
    private readonly IReactiveProperty<TradeComplianceStatus> _featureTradeCompliance;

    /// <summary>
    /// Initializes a new instance of the <see cref="TurnOnVpnCommand"/> class.
    /// </summary>
    public TurnOnVpnCommand(INavigationService navigationService, IVpnApp vpnApp, ITelemetryServiceClient telemetry,
      IVpnServiceClient vpnService, IFeatureTradeComplianceStatusProvider featureTradeCompliance)
    {
      _vpnService = vpnService;
      _telemetry = telemetry;
      _navigationService = navigationService;
      _vpnApp = vpnApp;
      _featureTradeCompliance = featureTradeCompliance.GetStatus(VpnFeature.Connect);
    }

    /// <inheritdoc/>
    public string Name => nameof(TurnOnVpnCommand);

    public void Dispose()
    {
      _featureTradeCompliance.Dispose();
    }

    /// <inheritdoc/>
    public async Task ExecuteAsync(string parameter)
    {
      // When the app is not installed, nothing happens: there is no connect attempt and no
      // navigation.
      if (_vpnApp.IsInstalled())
      {
        TryConnect();
        // The page is shown even when TryConnect returned early, for example because the feature
        // was blocked or the VPN was already connected.
        _navigationService.NavigateTo<VpnViewModel>();
        await Task.CompletedTask;
      }
    }

    private void TryConnect()
    {
      // A Blocked status stops the attempt without any notice, and every other status falls
      // through.
      if (_featureTradeCompliance.Value == TradeComplianceStatus.Blocked)
      {
        return;
      }

      var status = _vpnService.GetStatus().Status;
      // This prevents a second connect request while a connection exists or is under way. For
      // example, a Connecting status returns here.
      if (status == VpnConnectionStatus.Connected || status == VpnConnectionStatus.Connecting)
      {
        return;
      }

      var arguments = new TelemetryVpnConnectionArgs();

      // Telemetry is sent before the connect request, using default arguments.
      _telemetry.VpnConnect(arguments);
      _vpnService.ConnectVpn(new VpnConnectionArgs());
    }
  }
}
