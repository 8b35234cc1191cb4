/*
 * Response of GetIpRules; Rules is a List of IpRule summaries and stays null until assigned.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;

namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Response
{
    [Serializable]
    public class IpRulesResponse : DefaultResponse
    {
        public List<IpRule> Rules { get; set; }
    }
}
