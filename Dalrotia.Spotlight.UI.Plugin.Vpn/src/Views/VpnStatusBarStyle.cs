namespace Dalrotia.Spotlight.UI.Plugin.Vpn.Views
{
  /// <summary>
  /// Enumers types of status bar style.
  /// </summary>
  public enum VpnStatusBarStyle
  {
    /// <summary>
    /// On disconnected VPN style.
    /// </summary>
    Disconnected,

    /// <summary>
    /// On connecting VPN style.
    /// </summary>
    Connecting,

    /// <summary>
    /// On connected VPN style.
    /// </summary>
    Connected,

    /// <summary>
    /// On disconnecting VPN style.
    /// </summary>
    Disconnecting,

    /// <summary>
    /// On connection error VPN style.
    /// </summary>
    ConnectionError,
  }
}
