/*
 * Response of GetStatus, reporting through IsActive whether the firewall is active.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Response
{
    [Serializable]
    public class FirewallStatusResponse : DefaultResponse
    {
        public bool IsActive { get; set; }
    }
}
