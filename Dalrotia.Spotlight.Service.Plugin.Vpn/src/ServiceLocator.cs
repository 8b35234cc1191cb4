namespace Dalrotia.Spotlight.Service.Plugin.Vpn
{
    /// <summary>
    /// Service Locator that gives public URLs for this service
    /// </summary>
    public class ServiceLocator : Win.Messaging.IServiceLocator
    {
        /// <summary>
        /// Provides a URL for the given service.
        /// </summary>
        /// <param name="serviceName">The service name</param>
        /// <returns>The Url of the Service, or an empty string if unknown.</returns>
        public string GetServiceUrl(string serviceName)
        {
            // Both names map to the same pipe URL; any other name gets an empty string.
            switch (serviceName)
            {
                case "VPN":
                case "VpnService":
                    return "pipe://337D81A2-D867-4C21-9779-B42D218F9FBC/VPN";
            }

            return string.Empty;
        }
    }
}
