/*
 * Supplies the telemetry settings: a tracking token picked by a registry flag, a distinct id read
 * from the registry, and a writable folder for unsent events. The token and id getters query the
 * registry on every access, so they reflect its current contents and are not a snapshot taken at
 * construction.
 */
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using DryIocAttributes;
using System.IO;

namespace Dalrotia.Spotlight.Common.Telemetry.Mixpanel
{
    public interface IConfiguration
    {
        string DistinctId { get; }

        string TrackingToken { get; }

        string StoragePath { get; set; }
    }

    /// <summary>
    /// Transient reuse gives every resolution its own instance, so a StoragePath change made by one
    /// consumer stays out of other consumers' instances.
    /// </summary>
    [ExportEx(typeof(IConfiguration)), TransientReuse]
    public class Configuration : IConfiguration
    {
        private readonly IRegistry _registry;

        public Configuration(IRegistry registry)
        {
            _registry = registry;
        }

        public string TrackingToken
        {
            get
            {
                // "DEV" selects the development token. "PROD", a missing value (read as empty) and
                // any other text all fall through to the production token.
                switch (_registry.GetStringValue(ProductDefinitions.CommonRegKey, "trackingProject", string.Empty, false))
                {
                    case "DEV":
                        return ProductDefinitions.MixpanelTokenDev;
                    case "PROD":
                    default:
                        return ProductDefinitions.MixpanelTokenProd;
                }
            }
        }
        public string DistinctId => _registry.GetStringValue(ProductDefinitions.CommonRegKey, "telemetry", string.Empty, false);
        public string StoragePath { get; set; } = Path.Combine(ProductDefinitions.TelemetryPath, "UnsentEvents");
    }
}
