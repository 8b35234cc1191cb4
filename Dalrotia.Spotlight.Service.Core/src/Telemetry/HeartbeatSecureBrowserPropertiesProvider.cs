/*
 * Reports the version of the installed secure browser to heartbeat telemetry, or "None" when there
 * is none. Any failure while reading browser data yields no property rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Telemetry;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils.Browser.BrowserData;

namespace Dalrotia.Spotlight.Service.Core.Telemetry
{
    [ExportEx(typeof(IHeartbeatPropertiesProvider))]
    public class HeartbeatSecureBrowserPropertiesProvider : IHeartbeatPropertiesProvider
    {
        private readonly Dalrotia.Spotlight.Common.Utils.Browser.BrowserData.IInstalledBrowsers _installedBrowsers;
        private readonly IFileSystemBackend _fileSystemBackend;

        public HeartbeatSecureBrowserPropertiesProvider(Dalrotia.Spotlight.Common.Utils.Browser.BrowserData.IInstalledBrowsers installedBrowsers, IFileSystemBackend fileSystemBackend)
        {
            _installedBrowsers = installedBrowsers;
            _fileSystemBackend = fileSystemBackend;
        }
        public IEnumerable<KeyValuePair<string, object>> GetProperties()
        {
           
            try
            {
                // FirstOrDefault forces the lazy Select inside the try block, so exceptions from
                // GetBrowserData are caught here. Entries with null data are skipped before their
                // Type is read.
                var secureBrowserVersion = this._installedBrowsers.Select(x => x.GetBrowserData(_fileSystemBackend))
                   .Where(x => x != null && x.Type == BrowserType.SecureBrowser)
                   .FirstOrDefault()?.Version ?? "None";

                return new KeyValuePair<string, object>[1] { new KeyValuePair<string, object>("Dalrotia Secure Browser Version", secureBrowserVersion) };

            }
            catch
            {
                //Ignore errors for now - we don't want heartbeat to fail due to it
                return Enumerable.Empty<KeyValuePair<string,object>>();
            }
        }
    }
}
