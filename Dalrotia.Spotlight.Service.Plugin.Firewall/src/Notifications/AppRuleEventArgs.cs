using System;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall.Notifications
{
    /// <summary>
    /// Event args for FirewallAppInspected event
    /// </summary>
    public sealed class AppRuleEventArgs : EventArgs
    {
        /// <summary>
        /// Application rule information <see cref="AppInfo"/>
        /// </summary>
        public AppInfo AppRuleInfo { get; set; }
    }
}
