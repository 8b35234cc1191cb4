/*
 * Immutable pair of a rule identifier and an IP address string; both are stored exactly as given,
 * with no validation.
 */
namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.Firewall
{
    internal sealed class IpRuleInfo
    {
        public IpRuleInfo(string id, string ipAddress)
        {
            Id = id;
            IpAddress = ipAddress;
        }

        public string Id { get; }

        public string IpAddress { get; }
    }
}
