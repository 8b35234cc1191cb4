/*
 * Adds the name of the default browser to heartbeat telemetry when the browser's data can be read
 * from the file system. The property is simply left out when there is no default browser or no
 * data for it.
 */
using DryIocAttributes;
using System.Collections.Generic;
using Dalrotia.Spotlight.Service.Core.Telemetry;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Telemetry;
using Dalrotia.Spotlight.Common.Utils.Browser.BrowserData;

namespace Dalrotia.Spotlight.Service.Core.Telemetry
{
    [ExportEx(typeof(IHeartbeatPropertiesProvider))]
    public class HeartbeatDefaultBrowserPropertiesProvider : IHeartbeatPropertiesProvider
    {
        private readonly Dalrotia.Spotlight.Common.Utils.Browser.BrowserData.IInstalledBrowsers _installedBrowsers;
        private readonly IFileSystemBackend _fileSystem;

        public HeartbeatDefaultBrowserPropertiesProvider(Dalrotia.Spotlight.Common.Utils.Browser.BrowserData.IInstalledBrowsers installedBrowsers, IFileSystemBackend fileSystem)
        {
            _installedBrowsers = installedBrowsers;
            _fileSystem = fileSystem;
        }

        /// <summary>
        /// This is an iterator, so the browser lookup runs only when the result is enumerated, and
        /// it runs again on each enumeration.
        /// </summary>
        public IEnumerable<KeyValuePair<string, object>> GetProperties()
        {
            // Default() may return null, and GetBrowserData may return null; either case yields an
            // empty sequence rather than a pair with a null value.
            var browserData = _installedBrowsers.Default()?.GetBrowserData(_fileSystem);
            if (browserData != null)
            {
                yield return new KeyValuePair<string, object>("Default Browser", browserData.Name);
            }
        }
    }
}
