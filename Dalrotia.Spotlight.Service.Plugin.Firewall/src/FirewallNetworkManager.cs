/*
 * Lists connected networks and changes their category through a network list manager, mapping
 * between its COM category values and the plugin's NetworkCategory. The two private overloads of
 * ConvertNetworkCategory translate in each direction and cover the same three categories: public,
 * private and domain. Any other value makes them throw.
 */
using System;
using System.Linq;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Networking.NetworkList;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Arguments;
using DryIocAttributes;
using Serilog;
using COM = Dalrotia.Spotlight.Common.Utils.Networking.NetworkList.COM;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall
{
    [ExportEx(typeof(IFirewallNetworkManager))]
    internal class FirewallNetworkManager : IFirewallNetworkManager
    {
        private readonly INetworkListManager _networkManager;
        /// <summary>
        /// The logger is created for the WindowsFirewall type, so entries from this class appear
        /// under that name.
        /// </summary>
        private readonly ILogger _logger = LoggerFactory.GetLogger<WindowsFirewall>();

        public FirewallNetworkManager(INetworkListManager networkManager)
        {
            _networkManager = networkManager;
        }

        /// <summary>
        /// Queries networks with the NLM_CONNECTIVITY_IPV4_NOTRAFFIC connectivity filter and maps
        /// each one to a Network; ToList runs the projection immediately. There is no try block
        /// here, so a network whose category is unmapped throws ArgumentOutOfRangeException out of
        /// this method.
        /// </summary>
        public System.Collections.Generic.IReadOnlyCollection<Network> GetConnectedNetworks()
        {
            return _networkManager.GetNetworks(COM.Interfaces.NetworkConnectivityLevels.NLM_CONNECTIVITY_IPV4_NOTRAFFIC).Select(n => new Network
            {
                NetworkId = n.NetworkId,
                Name = n.Name,
                Category = ConvertNetworkCategory(n.Category),
                IsConnected = n.IsConnected
            }).ToList();
        }

        /// <summary>
        /// Returns false instead of throwing. An exception from conversion, from looking up the
        /// network id or from setting the COM category is logged and reported as false.
        /// </summary>
        public bool SetNetworkCategory(Guid networkId, NetworkCategory category)
        {
            try
            {
                var networkCategory = ConvertNetworkCategory(category);
                // A request to put a network into the Domain category is refused with false before
                // the network is touched. For example, Private maps to
                // NLM_NETWORK_CATEGORY_PRIVATE and is assigned, while Domain maps to
                // NLM_NETWORK_CATEGORY_DOMAIN_AUTHENTICATED and stops here.
                if (networkCategory == COM.Interfaces.NetworkCategory.NLM_NETWORK_CATEGORY_DOMAIN_AUTHENTICATED)
                {
                    _logger.Error("Switching network from Domain to {Category} is not supported", category);
                    return false;
                }

                // The assignment goes through the network object returned for networkId, so it
                // changes the category of that network in the network list manager.
                _networkManager.GetNetwork(networkId).Category = networkCategory;
                return true;
            }
            catch (Exception e)
            {
                _logger.Error(e, "Cannot set network category");
                return false;
            }
        }

        /// <summary>
        /// Maps COM to plugin values. Both overloads are private static and differ only in
        /// parameter type, so the argument's type picks the direction.
        /// </summary>
        private static NetworkCategory ConvertNetworkCategory(COM.Interfaces.NetworkCategory category)
        {
            switch (category)
            {
                case COM.Interfaces.NetworkCategory.NLM_NETWORK_CATEGORY_PUBLIC:
                    return NetworkCategory.Public;
                case COM.Interfaces.NetworkCategory.NLM_NETWORK_CATEGORY_PRIVATE:
                    return NetworkCategory.Private;
                case COM.Interfaces.NetworkCategory.NLM_NETWORK_CATEGORY_DOMAIN_AUTHENTICATED:
                    return NetworkCategory.Domain;
                default:
                    throw new ArgumentOutOfRangeException(nameof(category), category, $"Not supported network category {category}");
            }
        }

        private static COM.Interfaces.NetworkCategory ConvertNetworkCategory(NetworkCategory networkCategory)
        {
            switch (networkCategory)
            {
                case NetworkCategory.Public:
                    return COM.Interfaces.NetworkCategory.NLM_NETWORK_CATEGORY_PUBLIC;
                case NetworkCategory.Private:
                    return COM.Interfaces.NetworkCategory.NLM_NETWORK_CATEGORY_PRIVATE;
                case NetworkCategory.Domain:
                    return COM.Interfaces.NetworkCategory.NLM_NETWORK_CATEGORY_DOMAIN_AUTHENTICATED;
                default:
                    throw new ArgumentOutOfRangeException(nameof(networkCategory), networkCategory, $"Not supported category {networkCategory}");
            }
        }
    }
}
