using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// The product's assembly files in the program's folder, as absolute paths, for the programs'
    /// signature checks. Reading them does not load the product label: ProductLabel.dll is named
    /// here by its fixed file name, and only when asked for, because reading the label's list of
    /// custom assemblies loads (and so checks) it.
    /// </summary>
    public static class SpotlightFiles
    {
        private static readonly string[] AssemblyPatterns = { "*.dll", "*.exe" };

        /// <summary>
        /// Every assembly in the program's folder; the product label only with includeProductLabel.
        /// </summary>
        public static IEnumerable<string> GetAbsolutePathOfAllAssemblies(bool includeProductLabel)
        {
            var productLabelPath = Path.Combine(ProductDefinitions.ProductFolder, ProductDefinitions.ProductLabelFileName);
            return AssemblyPatterns
                .SelectMany(pattern => Directory.EnumerateFiles(ProductDefinitions.ProductFolder, pattern, SearchOption.TopDirectoryOnly))
                .Where(path => includeProductLabel || !string.Equals(path, productLabelPath, System.StringComparison.OrdinalIgnoreCase))
                .ToList();
        }

        /// <summary>
        /// The updater's assemblies: those the running program references that sit beside it, and
        /// so are loaded from the program's folder (the updater does not take the whole folder,
        /// whose files an update replaces).
        /// </summary>
        public static IEnumerable<string> GetAbsolutePathOfUpdaterAssemblies()
        {
            return GetAbsolutePaths(System.Reflection.Assembly.GetEntryAssembly().GetReferencedAssemblies().Select(name => name.Name + ".dll"))
                .Where(File.Exists)
                .ToList();
        }

        /// <summary>
        /// The given file names beside the program.
        /// </summary>
        public static IEnumerable<string> GetAbsolutePaths(IEnumerable<string> fileNames)
        {
            return fileNames.Select(fileName => Path.Combine(ProductDefinitions.ProductFolder, fileName)).ToList();
        }
    }
}
