/*
 * Factory whose Create returns a new IFirewallApi instance on each call.
 */
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    public interface IEpSdkFirewallApiFactory
    {
        IFirewallApi Create();
    }
}
