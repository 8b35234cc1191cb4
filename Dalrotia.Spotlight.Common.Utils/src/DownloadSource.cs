using System;
using Dalrotia.Spotlight.Common.Interface.Backends;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// Reads the DownloadSource value the installer writes below the product's registry key (empty
    /// when missing); the kinds are compared ignoring case.
    /// </summary>
    [ExportEx(typeof(IDownloadSource))]
    public class DownloadSource : IDownloadSource
    {
        public const string ValueName = "DownloadSource";

        private readonly IRegistry _registry;

        public DownloadSource(IRegistry registry)
        {
            _registry = registry;
        }

        public string Value => _registry.GetStringValue(ProductDefinitions.RegKey, ValueName, string.Empty) ?? string.Empty;

        public bool IsBeta => Is("beta");

        public bool IsPublicBeta => Is("publicbeta");

        public bool IsWindowsStore => Is("windowsstore");

        private bool Is(string source) => string.Equals(Value, source, StringComparison.OrdinalIgnoreCase);
    }
}
