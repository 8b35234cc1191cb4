/*
 * Response of GetConnectionName, carrying the connection name as a string.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Response
{
    [Serializable]
    public class FirewallConnectionNameResponse : DefaultResponse
    {
        public string ConnectionName { get; set; }
    }
}
