/*
 * Reports the .NET Framework version in two ways. GetInstalledVersion reads the Release value from
 * the registry and turns it into a Version through IVersionConverter. GetCurrentVersion probes for
 * marker types through IFrameworkTypeChecker and returns the newest version whose type exists.
 * Both methods throw InvalidOperationException instead of returning null when they find no
 * version.
 */
namespace Dalrotia.Spotlight.Common.Utils.Framework
{
    using System;
    using System.Linq;
    using Dalrotia.Spotlight.Common.Interface.Backends;
    using DryIocAttributes;

    [ExportEx(typeof(IFrameworkVersionProvider))]
    public sealed class FrameworkVersionProvider : IFrameworkVersionProvider
    {
        private const string VersionKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full";
        private const string ReleaseValue = "Release";
        private readonly IRegistry _registry;
        private readonly IVersionConverter _converter;
        private readonly IFrameworkTypeChecker _typeChecker;

        public FrameworkVersionProvider(IRegistry registry, IVersionConverter converter, IFrameworkTypeChecker typeChecker)
        {
            _registry = registry;
            _converter = converter;
            _typeChecker = typeChecker;
        }

        public Version GetInstalledVersion()
        {
            // Passes 0 as the fallback, and the check below treats a 0 result as a missing Release
            // value.
            int release = _registry.ReadInteger(VersionKey, ReleaseValue, 0);
            if (release == 0)
            {
                throw new InvalidOperationException("Found that .NET Framework version is below 4.5, which is less than minimal requirement.");
            }

            // Example: a Release of 461814 converts to 4.7.2, and values not in the converter's
            // table map to the nearest lower known release.
            return _converter.Convert(release);
        }

        public Version GetCurrentVersion()
        {
            // Sorting newest-first before the lazy Where lets FirstOrDefault stop at the first
            // marker type found, so no older type is checked once a newer one exists. For example,
            // if ServiceHealthElement is missing but SqlAuthenticationToken exists, the result is
            // 4.7.2. If no marker type is found, FirstOrDefault yields null and the ?? throws.
            return VersionTypeMap
                   .OrderByDescending((map) => map.currentVersion)
                   .Where((map) => _typeChecker.DoesTypeExist(map.asemblyTypeIdentifier, map.typeName))
                   .Select((map) => map.currentVersion)
                   .FirstOrDefault() ?? throw new InvalidOperationException("Cannot extract current .NET Framework version");
        }

        private static readonly (Version currentVersion, string asemblyTypeIdentifier, string typeName)[] VersionTypeMap =
        {
            (new Version(4, 6), @"mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", "System.AppContext"),
            (new Version(4, 6, 1), @"System.Data, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", "System.Data.SqlClient.SqlColumnEncryptionCngProvider"),
            (new Version(4, 6, 2), @"System.Data, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", "System.Data.SqlClient.PoolBlockingPeriod"),
            (new Version(4, 7), @"System.Web, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", "System.Web.Caching.CacheInsertOptions"),
            (new Version(4, 7, 1), @"System.Data, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", "System.Data.Common.DbDataReaderExtensions"),
            (new Version(4, 7, 2), @"System.Data, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", "System.Data.SqlClient.SqlAuthenticationToken"),
            (new Version(4, 8), @"System.ServiceModel, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", "System.ServiceModel.Configuration.ServiceHealthElement")
        };
    }
}
