/*
 * Factory whose Create returns an IFirewallConfiguratorApi instance on each call.
 */
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    public interface IEpSdkFirewallConfiguratorApiFactory
    {
        IFirewallConfiguratorApi Create();
    }
}
