using System.Diagnostics;
using System.Linq;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Browser.BrowserData
{
    /// <summary>
    /// A browser counts as running when a process carries the file name of an installed browser's
    /// executable.
    /// </summary>
    [ExportEx(typeof(IRunningBrowsers))]
    public class RunningBrowsers : IRunningBrowsers
    {
        private readonly IInstalledBrowsers _installedBrowsers;

        public RunningBrowsers(IInstalledBrowsers installedBrowsers)
        {
            _installedBrowsers = installedBrowsers;
        }

        public bool IsAnyBrowserRunning()
        {
            return _installedBrowsers
                .Select(browser => System.IO.Path.GetFileNameWithoutExtension(browser.Path))
                .Any(processName => Process.GetProcessesByName(processName).Any());
        }
    }
}
