/*
 * Extension methods that let callers open and release databases by a result's backend kind instead
 * of by DatabaseType. Each method translates the backend through ToDatabaseType and forwards to
 * the matching IDatabaseProvider overload.
 */
using System;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer;
using Dalrotia.Spotlight.Service.Database;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Database;
using DatabaseType = Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Database.DatabaseType;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Optimizer
{
    public static class DatabasesProviderExtension
    {
        public static IDatabaseService GetDatabase(this IDatabaseProvider databaseProvider, 
            ResultItemBackend backend, bool readOnly = false)
        {
            return databaseProvider.GetDatabase(ToDatabaseType(backend), readOnly);
        }

        public static void ReleaseDatabase(this IDatabaseProvider databaseProvider, ResultItemBackend backend)
        {
            databaseProvider.ReleaseDatabase(ToDatabaseType(backend));
        }

        /// <summary>
        /// Same as the overload above, but the delay is passed unchanged to the provider's delayed
        /// release.
        /// </summary>
        public static void ReleaseDatabase(this IDatabaseProvider databaseProvider, ResultItemBackend backend, TimeSpan delay)
        {
            databaseProvider.ReleaseDatabase(ToDatabaseType(backend), delay);
        }

        /// <summary>
        /// Maps five backends one-to-one; note that StartupApps becomes Startup. Any other value
        /// throws ArgumentOutOfRangeException before the provider is touched, so every public
        /// method here throws for a backend without a case, including members added to the enum
        /// later.
        /// </summary>
        private static DatabaseType ToDatabaseType(this ResultItemBackend resultItemBackend)
        {
            switch (resultItemBackend)
            {
                case ResultItemBackend.Junk:
                    return DatabaseType.Junk;
                case ResultItemBackend.Registry:
                    return DatabaseType.Registry;
                case ResultItemBackend.Privacy:
                    return DatabaseType.Privacy;
                case ResultItemBackend.StartupApps:
                    return DatabaseType.Startup;
                case ResultItemBackend.DuplicateFiles:
                    return DatabaseType.DuplicateFiles;
                default:
                    throw new ArgumentOutOfRangeException(nameof(resultItemBackend), resultItemBackend, null);
            }
        }
    }
}
