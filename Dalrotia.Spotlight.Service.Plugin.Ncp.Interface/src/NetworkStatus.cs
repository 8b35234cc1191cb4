/*
 * Sealed, read-only wrapper that carries an optional exposed address as a network status.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Interface
{
    using Dalrotia.Functional;

    public sealed class NetworkStatus
    {
        public NetworkStatus(Maybe<IExposedIpAddress> exposedIpAddress)
        {
            ExposedIpAddress = exposedIpAddress;
        }

        /// <summary>
        /// Assigned only by the constructor; it has no setter.
        /// </summary>
        public Maybe<IExposedIpAddress> ExposedIpAddress { get; }
    }
}
