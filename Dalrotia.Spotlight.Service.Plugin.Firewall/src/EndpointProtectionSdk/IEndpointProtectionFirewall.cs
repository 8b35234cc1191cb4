/*
 * Extends IFirewall with two calls that switch the endpoint protection engine on and off, each
 * returning a bool.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall.EndpointProtectionSdk
{
    internal interface IEndpointProtectionFirewall : IFirewall
    {
        bool EnableEngine();
        bool DisableEngine();
    }
}
