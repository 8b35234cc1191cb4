using System;
using Dalrotia.Spotlight.Common.Interface.Backends;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Browser
{
    /// <summary>
    /// The major version from the Internet Explorer key: svcVersion, which IE 10 and later keep,
    /// else Version.
    /// </summary>
    [ExportEx(typeof(IInternetExplorerInfo))]
    public class InternetExplorerInfo : IInternetExplorerInfo
    {
        private const string InternetExplorerKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Internet Explorer";

        private readonly IRegistry _registry;

        public InternetExplorerInfo(IRegistry registry)
        {
            _registry = registry;
        }

        public bool IsEmbeddingEnabled => GetMajorVersion() >= 11;

        public int? GetMajorVersion()
        {
            var version = _registry.GetValue(InternetExplorerKey, "svcVersion", null) as string
                          ?? _registry.GetValue(InternetExplorerKey, "Version", null) as string;
            return Version.TryParse(version, out var parsed) ? parsed.Major : (int?)null;
        }
    }
}
