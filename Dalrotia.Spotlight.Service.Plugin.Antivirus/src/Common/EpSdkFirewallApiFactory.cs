using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using DryIocAttributes;
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    /// <summary>
    /// Factory interface for EP SDK Firewall API
    /// </summary>
    public interface IEpSdkFirewallApiFactory
    {
        /// <summary>
        /// Resolves IFirewallApi from EP SDK client.
        /// </summary>
        /// <returns>Resolved IFirewallApi</returns>
        IFirewallApi Create();
    }

    /// <summary>
    /// Resolve IFirewallApi from EP SDK
    /// </summary>
    [ExportEx(typeof(IEpSdkFirewallApiFactory))]
    public sealed class EpSdkFirewallApiFactory : IEpSdkFirewallApiFactory
    {
        private readonly IEpSdkLoader _epSdkLoader;

        public EpSdkFirewallApiFactory(IEpSdkLoader epSdkLoader)
        {
            _epSdkLoader = epSdkLoader;
        }

        /// <summary>
        /// Creates IFirewallApi from EP SDK client.
        /// </summary>
        /// <returns>Resolved instance of <see cref="IFirewallApi"/></returns>
        /// <exception cref="InvalidOperationException">Thrown when EP SDK client is null.</exception>
        public IFirewallApi Create()
        {
            // Load runs on each Create call. A null result throws instead of returning a null
            // firewall API.
            var epSdkClient = _epSdkLoader.Load();
            if (epSdkClient == null)
            {
                throw new InvalidOperationException("Failed to load Endpoint Protection SDK client.");
            }

            return epSdkClient.FirewallApi;
        }
    }
}
