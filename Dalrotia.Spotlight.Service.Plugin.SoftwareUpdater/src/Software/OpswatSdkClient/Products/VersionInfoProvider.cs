/*
 * Reads a product's version data from the SDK core module and normalises the language and
 * architecture for display. A failed lookup gives a VersionInfo with every field null rather than
 * an error, so callers always get an object.
 */
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core;
using DryIocAttributes;
using System;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.Products
{
    [ExportEx(typeof(IVersionInfoProvider))]
    internal sealed class VersionInfoProvider : IVersionInfoProvider
    {
        private readonly IOpswatCore _opswatCore;

        public VersionInfoProvider(IOpswatCore opswatCore)
        {
            _opswatCore = opswatCore;
        }
        
        public VersionInfo GetVersion(int signature)
        {
            var result = _opswatCore.GetVersion(signature);

            var output = result.Match(data => data, _ => null);

            var version = output?.Version;
            var language = GetLanguage(output?.Language?.Name);
            // Missing architecture data falls through to bitness 0, which GetArchitecture turns
            // into null.
            var architecture = GetArchitecture(output?.Architecture?.Bitness ?? 0);
            return new VersionInfo(version, language, architecture);
        }

        private static string GetLanguage(string input)
        {
            // Null or "n/a" in any case yields null. Anything else is lowercased, so "English"
            // becomes "english".
            if (input == null || input.Equals("n/a", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            return input.ToLowerInvariant();
        }

        private static string GetArchitecture(int bitness)
        {
            // 0 means unknown and yields null; 64 yields "64-bit".
            if (bitness == 0)
            {
                return null;
            }

            return $"{bitness}-bit";
        }
    }
}
