using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Utils.Browser.BrowserData
{
    /// <summary>
    /// The browsers registered on the machine, read anew on each enumeration.
    /// </summary>
    public interface IInstalledBrowsers : IEnumerable<BrowserExecutable>
    {
        /// <summary>
        /// The browser that opens web links for the active user, null when none is set.
        /// </summary>
        BrowserExecutable Default();
    }
}
