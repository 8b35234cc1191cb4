using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Dalrotia.Spotlight.Common.ProductLabel.Base;
using Dalrotia.Spotlight.ProductLabel.Dalrotia;
using Xunit;

namespace Spotlight.Tests.ProductLabel
{
    /// <summary>
    /// ResourceProvider builds each colour scheme from ProductLabel's two definition files, then
    /// BaseColorMapping derives the view brushes from them (WPF, which does not run here). A colour
    /// key the mapping reads and no row defines, or a key defined twice, makes that load throw.
    /// </summary>
    public class ColorSchemeDefinitionTests
    {
        [Fact]
        public void Definitions_GiveEachMappedColourKeyOnce_WithAColourForBothSchemes()
        {
            // ResourceProvider's own assembly, reached through a class with no WPF in it: under Mono,
            // once the service's composition has looked at ResourceProvider (it overrides a WPF
            // method), that class no longer loads.
            var assembly = typeof(Product).Assembly;
            var rows = new[] { "CommonDefinitions.csv", "SingleDefinitions.csv" }
                .Select(file => assembly.GetManifestResourceNames().Single(name => name.EndsWith(file)))
                .SelectMany(name => new StreamReader(assembly.GetManifestResourceStream(name)).ReadToEnd()
                                        .Replace("\r\n", "\n").Split('\n').Skip(1))
                .Select(line => line.Split(';'))
                .Where(fields => fields.Length >= 3 && fields[0] != "")
                .ToList();

            var keys = rows.Select(fields => fields[0]).ToList();
            Assert.Equal(keys.Count, keys.Distinct().Count());
            Assert.All(rows, fields => Assert.True(fields[(int)ColorScheme.Dark + 1] != "" && fields[(int)ColorScheme.Bright + 1] != ""));

            var map = (IDictionary)typeof(BaseColorMapping).GetField("Map", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var colourKeys = map.Values.Cast<(string color, double opacity)>().Select(value => value.color).Distinct();
            Assert.Empty(colourKeys.Except(keys));
            Assert.Empty(map.Keys.Cast<string>().Intersect(keys));
        }
    }
}
