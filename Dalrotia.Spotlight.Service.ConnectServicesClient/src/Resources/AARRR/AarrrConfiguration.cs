/*
 * Supplies the event tracker with its token, service name and an enabled flag. The flag is read
 * once from the "trackingProject" registry string under the common product key, then cached, and
 * is false only when that string equals "DEV".
 */
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.AARRR
{
    [ExportEx(typeof(IAarrrConfiguration))]
    public class AarrrConfiguration : IAarrrConfiguration
    {
        private readonly IRegistry _registry;
        /// <summary>
        /// Null until IsEnabled is first read. Because a missing registry value falls back to an
        /// empty string, it becomes non-null after one read.
        /// </summary>
        private string _trackingProject;

        public AarrrConfiguration(IRegistry registry)
        {
            _registry = registry;
        }

        public string Token => "<APP_EVENTS_TOKEN>";

        public string Service => "spotlight";
        public bool IsEnabled
        {
            get
            {
                // The registry is consulted only once, so a later change to trackingProject is not
                // seen by this instance.
                if (_trackingProject == null)
                {
                    _trackingProject = GetTrackingProject();
                }
                return _trackingProject != "DEV";
            }
        }

        private string GetTrackingProject()
        {
            return _registry.GetStringValue(ProductDefinitions.CommonRegKey, "trackingProject", string.Empty, false);
        }
    }
}
