using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using DryIocAttributes;
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    /// <summary>
    /// Factory interface for EP SDK Firewall Configurator API
    /// </summary>
    public interface IEpSdkFirewallConfiguratorApiFactory
    {
        /// <summary>
        /// Resolves IFirewallConfiguratorApi from EP SDK client.
        /// </summary>
        /// <returns>Resolved IFirewallConfiguratorApi</returns>
        IFirewallConfiguratorApi Create();
    }

    /// <summary>
    /// Resolve IFirewallConfiguratorApi from EP SDK
    /// </summary>
    [ExportEx(typeof(IEpSdkFirewallConfiguratorApiFactory))]
    public sealed class EpSdkFirewallConfiguratorApiFactory : IEpSdkFirewallConfiguratorApiFactory
    {
        private readonly IEpSdkLoader _epSdkLoader;

        public EpSdkFirewallConfiguratorApiFactory(IEpSdkLoader epSdkLoader)
        {
            _epSdkLoader = epSdkLoader;
        }

        /// <summary>
        /// Creates IFirewallConfiguratorApi from EP SDK client.
        /// </summary>
        /// <returns>Resolved instance of <see cref="IFirewallConfiguratorApi"/></returns>
        /// <exception cref="InvalidOperationException">Thrown when EP SDK client is null.</exception>
        public IFirewallConfiguratorApi Create()
        {
            // A null client throws InvalidOperationException, so callers never get a null
            // configurator API.
            var epSdkClient = _epSdkLoader.Load();
            if (epSdkClient == null)
            {
                throw new InvalidOperationException("Failed to load Endpoint Protection SDK client.");
            }

            return epSdkClient.FirewallConfiguratorApi;
        }
    }
}
