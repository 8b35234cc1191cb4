/*
 * Builds WPF resource dictionaries for a color scheme from XAML files packed into assemblies.
 * GetResources picks a fixed list of style names for the Bright or Dark scheme and asks the
 * subclass, through GetStyle, for one dictionary per name. The protected helpers let a subclass do
 * three things: load a style from the base styles assembly or another one, overlay one dictionary
 * onto another, or build a color scheme from a palette XAML plus CSV rows. LoadColorScheme fills
 * the palette before it derives named brushes through BaseColorMapping, because that mapping reads
 * the entries the CSV rows create.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;

namespace Dalrotia.Spotlight.Common.ProductLabel.Base
{
    public abstract class BaseResourceProvider
    {
        private const string BaseStylesAssemblyName = "UI.Styles";

        /// <summary>
        /// Both schemes load five style kinds in the same order and differ only in their color
        /// scheme and scheme-specific images. The returned collection follows this list order.
        /// </summary>
        private readonly Dictionary<ColorScheme, List<StyleName>> _colorSchemeStyleNames =
            new Dictionary<ColorScheme, List<StyleName>>
            {
                {
                    ColorScheme.Bright, new List<StyleName>
                    {
                        StyleName.LookAndFeel,
                        StyleName.Images,
                        StyleName.BrightColorScheme,
                        StyleName.BrightImages,
                        StyleName.Visual
                    }
                },
                {
                    ColorScheme.Dark, new List<StyleName>
                    {
                        StyleName.LookAndFeel,
                        StyleName.Images,
                        StyleName.DarkColorScheme,
                        StyleName.DarkImages,
                        StyleName.Visual
                    }
                }
            };

        /// <summary>
        /// These paths are relative to the assembly a style is loaded from. ColorPalette is in
        /// neither scheme list; only LoadColorScheme loads it.
        /// </summary>
        private readonly Dictionary<StyleName, string> _resourceNames = new Dictionary<StyleName, string>
        {
            {StyleName.LookAndFeel, "FullLookAndFeel.xaml"},
            {StyleName.DarkColorScheme, "ColorSchemes/DarkScheme.xaml"},
            {StyleName.BrightColorScheme, "ColorSchemes/BrightScheme.xaml"},
            {StyleName.Visual, "ControlStyles/Visual.xaml"},
            {StyleName.Images, "Images/UmbrellaImages.xaml"},
            {StyleName.BrightImages, "Images/BrightImages.xaml"},
            {StyleName.DarkImages, "Images/DarkImages.xaml"},
            {StyleName.ColorPalette, "ColorSchemes/ColorPalette.xaml"}
        };

        /// <summary>
        /// A scheme with no entry in the table makes the lookup throw KeyNotFoundException.
        /// </summary>
        public Collection<ResourceDictionary> GetResources(ColorScheme scheme)
        {
            var styles = new Collection<ResourceDictionary>();
            foreach (var styleName in _colorSchemeStyleNames[scheme])
                styles.Add(GetStyle(styleName));
            return styles;
        }

        protected abstract ResourceDictionary GetStyle(StyleName styleName);

        protected static bool IsColorScheme(StyleName styleName) =>
            styleName == StyleName.DarkColorScheme || styleName == StyleName.BrightColorScheme;

        protected ResourceDictionary GetBaseStyle(StyleName resourceType)
        {
            return GetCustomStyle(resourceType, BaseStylesAssemblyName);
        }

        protected ResourceDictionary GetCustomStyle(StyleName styleName, string assemblyName)
        {
            if (!_resourceNames.TryGetValue(styleName, out var resourceName))
                throw new NotImplementedException($"{styleName} is not implemented");

            return GetCustomStyle(resourceName, assemblyName);
        }

        protected static ResourceDictionary GetCustomStyle(string resourceName, string assemblyName)
        {
            return new ResourceDictionary { Source = GetResourceSource(resourceName, assemblyName) };
        }

        /// <summary>
        /// Overlays newStyle onto baseStyle in place and returns that same object. Keys found only
        /// in baseStyle stay, keys in both take newStyle's value, and new keys are added. The
        /// existing key is removed first because Add throws on a duplicate.
        /// </summary>
        protected static ResourceDictionary GetUpdatedStyle(ResourceDictionary baseStyle, ResourceDictionary newStyle)
        {
            baseStyle.BeginInit();
            try
            {
                foreach (var key in newStyle.Keys)
                {
                    if (baseStyle.Contains(key))
                        baseStyle.Remove(key);

                    baseStyle.Add(key, newStyle[key]);
                }
            }
            finally
            {
                baseStyle.EndInit();
            }

            return baseStyle;
        }

        protected ResourceDictionary LoadColorScheme(StyleName styleName, Assembly assembly)
        {
            var dictionary = GetCustomStyle(StyleName.ColorPalette, assembly.GetName().Name);
            // Any style name other than BrightColorScheme selects the dark columns, not only
            // DarkColorScheme.
            var colorScheme = styleName == StyleName.BrightColorScheme ? ColorScheme.Bright : ColorScheme.Dark;
            dictionary.BeginInit();
            try
            {
                // Common definitions load before single ones into the same dictionary, so a key
                // defined in both files makes the second Add throw.
                foreach (var source in new[] { "CommonDefinitions.csv", "SingleDefinitions.csv" })
                    InitDictionary(assembly, dictionary, source, colorScheme);
            }
            finally
            {
                dictionary.EndInit();
            }

            // This runs only after EndInit and after both CSV files have loaded, because the
            // mapping clones brushes that the CSV rows just added.
            BaseColorMapping.Apply(dictionary);

            return dictionary;
        }

        private static void InitDictionary(Assembly assembly, ResourceDictionary dictionary, string definition,
            ColorScheme colorScheme)
        {
            // Resources are matched by suffix, and the first match wins. If no resource name ends
            // with the file name, streamName is null and GetManifestResourceStream throws.
            var streamName = assembly.GetManifestResourceNames().FirstOrDefault(item => item.EndsWith(definition));
            using (var resourceStream = assembly.GetManifestResourceStream(streamName))
            using (var streamReader = new StreamReader(resourceStream))
            {
                // Line endings are normalized so the last field keeps no trailing carriage return.
                // Skip(1) drops the header row.
                foreach (var line in streamReader.ReadToEnd().Replace("\r\n", "\n").Split('\n').Skip(1))
                {
                    var infos = line.Split(';');
                    // Rows with fewer than three fields or an empty name, such as a trailing blank
                    // line, are skipped.
                    if (infos.Length < 3 || string.IsNullOrEmpty(infos[0]))
                        continue;
                    // Column 0 holds the new resource name, so the scheme's numeric value plus one
                    // picks the column that names this scheme's palette entry. That entry must
                    // already be a Color in the dictionary, or the cast throws.
                    var schemeIndex = (int)colorScheme + 1;
                    dictionary.Add(infos[0],
                        new SolidColorBrush((Color)dictionary[infos[schemeIndex]]));
                    // Each row adds two entries. For a row named main-background, a
                    // SolidColorBrush goes under main-background and the raw Color goes under
                    // main-background-Color.
                    dictionary.Add(infos[0] + "-Color",
                        (Color)dictionary[infos[schemeIndex]]);
                }
            }
        }

        private static Uri GetResourceSource(string resourceName, string assemblyName) =>
            new Uri($"pack://application:,,,/{assemblyName};component/{resourceName}", UriKind.Absolute);
    }
}
