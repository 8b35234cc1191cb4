/*
 * Response of GetSettings; the FirewallSettings pair arrives wrapped in the Functional library's
 * Maybe type.
 */
using System;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;

namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Response
{
    [Serializable]
    public class FirewallSettingsResponse : DefaultResponse
    {
        public Maybe<FirewallSettings> Settings { get; set; }
    }
}
