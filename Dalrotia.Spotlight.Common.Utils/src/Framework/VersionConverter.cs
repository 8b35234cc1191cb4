/*
 * Maps a .NET Framework Release number to a Version by exact lookup in a fixed table, falling back
 * to the nearest lower listed release for numbers not in the table.
 */
namespace Dalrotia.Spotlight.Common.Utils.Framework
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DryIocAttributes;

    [ExportEx(typeof(IVersionConverter))]
    public sealed class VersionConverter : IVersionConverter
    {
        /// <summary>
        /// Several release numbers map to the same version, so keys are unique but values repeat.
        /// </summary>
        private static readonly IReadOnlyDictionary<int, Version> ReleasesMap = new Dictionary<int, Version>
        {
            { 378389, new Version(4, 5) },
            { 378758, new Version(4, 5, 1) },
            { 379893, new Version(4, 5, 2) },
            { 393297, new Version(4, 6) },
            { 393295, new Version(4, 6) },
            { 394271, new Version(4, 6, 1) },
            { 394254, new Version(4, 6, 1) },
            { 394802, new Version(4, 6, 2) },
            { 460805, new Version(4, 7) },
            { 460798, new Version(4, 7) },
            { 461310, new Version(4, 7, 1) },
            { 461308, new Version(4, 7, 1) },
            { 461814, new Version(4, 7, 2) },
            { 461808, new Version(4, 7, 2) },
            { 528049, new Version(4, 8) },
            { 528040, new Version(4, 8) }
        };

        public Version Convert(int release)
        {
            return ReleasesMap.TryGetValue(release, out Version version)
                ? version
                : GetClosestVersion(release);
        }

        private Version GetClosestVersion(int release)
        {
            // Sorts the keys on each call and takes the largest one not above release. For
            // example, 461000 gives 460805, which is 4.7. With no such key, LastOrDefault returns
            // 0 and the check below throws, as it does for any release under 378389.
            int key = ReleasesMap.Keys.OrderBy(x => x).LastOrDefault(x => x <= release);

            if (key <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(release), "Invalid release number for .NET version.");
            }

            return ReleasesMap[key];
        }
    }
}
