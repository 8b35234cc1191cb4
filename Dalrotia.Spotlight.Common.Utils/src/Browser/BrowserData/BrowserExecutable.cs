using System;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Backends;

namespace Dalrotia.Spotlight.Common.Utils.Browser.BrowserData
{
    /// <summary>
    /// One browser registered on the machine, by the path of its executable.
    /// </summary>
    public class BrowserExecutable
    {
        /// <summary>
        /// Product name parts, tried in this order, so the secure browsers built on another
        /// browser are told apart before the browser they are built on.
        /// </summary>
        private static readonly (string ProductName, BrowserType Type)[] ProductNames =
        {
            ("Dalrotia", BrowserType.SecureBrowser),
            ("Opera GX", BrowserType.OperaGxSecureBrowser),
            ("Topaz", BrowserType.TopazBrowser),
            ("Sophos", BrowserType.SophosSecureBrowser),
            ("Surfautomatic", BrowserType.SurfautomaticSecureBrowser),
            ("Chrome", BrowserType.Chrome),
            ("Firefox", BrowserType.Firefox),
            ("Edge", BrowserType.Edge),
            ("Opera", BrowserType.Opera),
            ("Internet Explorer", BrowserType.InternetExplorer)
        };

        public BrowserExecutable(string path)
        {
            Path = path;
        }

        public string Path { get; }

        /// <summary>
        /// Null when the executable is missing or has no version information.
        /// </summary>
        public BrowserData GetBrowserData(IFileSystemBackend fileSystem)
        {
            if (string.IsNullOrEmpty(Path) || !fileSystem.FileExists(Path))
            {
                return null;
            }

            var versionInfo = fileSystem.GetVersionInfo(Path);
            if (versionInfo == null)
            {
                return null;
            }

            var name = versionInfo.ProductName ?? string.Empty;
            var type = ProductNames.FirstOrDefault(p => name.IndexOf(p.ProductName, StringComparison.OrdinalIgnoreCase) >= 0).Type;

            return new BrowserData
            {
                Type = type,
                Name = name,
                Version = versionInfo.ProductVersion,
                ExecutablePath = Path
            };
        }
    }
}
