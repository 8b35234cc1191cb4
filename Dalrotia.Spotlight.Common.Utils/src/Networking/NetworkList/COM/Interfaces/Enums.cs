/*
 * Enums shared by the COM network-list interfaces: connectivity bit masks, domain and category
 * codes, and the property-change mask passed to network event callbacks. Values that cross the COM
 * boundary arrive as raw integers, so each member must keep the number the platform uses.
 */
using System;

namespace Dalrotia.Spotlight.Common.Utils.Networking.NetworkList.COM.Interfaces
{
    [Flags]
    public enum ConnectivityStates
    {
        None = 0,
        Ipv4NoTraffic = 0x1,
        Ipv6NoTraffic = 0x2,
        /// <summary>
        /// IPv4 levels sit in bits 0x10 to 0x40 and IPv6 levels in 0x100 to 0x400, so one value can
        /// hold both; for example IPv4 internet with IPv6 no traffic is 0x40 | 0x2 = 0x42, and each
        /// level is tested with a bitwise AND.
        /// </summary>
        Ipv4Subnet = 0x10,
        Ipv4LocalNetwork = 0x20,
        Ipv4Internet = 0x40,
        Ipv6Subnet = 0x100,
        Ipv6LocalNetwork = 0x200,
        Ipv6Internet = 0x400
    }

    public enum DomainType
    {
        NonDomainNetwork = 0,
        DomainNetwork = 0x01,
        DomainAuthenticated = 0x02,
    }

    [Flags]
    public enum NetworkConnectivityLevels
    {
        Connected = 0x01,
        Disconnected = 0x02,
        /// <summary>
        /// All is 0x01 | 0x02 = 0x03.
        /// </summary>
        All = Connected | Disconnected,
        NLM_CONNECTIVITY_IPV4_NOTRAFFIC = Connected,
    }

    public enum NetworkCategory
    {
        Public = 0x00,
        Private = 0x01,
        Authenticated = 0x02,
        /// <summary>
        /// These names share values with the three members above, so Enum.ToString on 0x01 may
        /// print either Private or its alias.
        /// </summary>
        NLM_NETWORK_CATEGORY_PUBLIC = Public,
        NLM_NETWORK_CATEGORY_PRIVATE = Private,
        NLM_NETWORK_CATEGORY_DOMAIN_AUTHENTICATED = Authenticated,
    }

    [Flags]
    public enum NlmNetworkPropertyChange
    {
        NlmNetworkPropertyChangeConnection  = 0x00000001,
        NlmNetworkPropertyChangeDescription = 0x00000002,
        NlmNetworkPropertyChangeName        = 0x00000004,
        NlmNetworkPropertyChangeIcon        = 0x00000008,
        NlmNetworkPropertyChangeCategoryValue = 0x00000010
    }
}
