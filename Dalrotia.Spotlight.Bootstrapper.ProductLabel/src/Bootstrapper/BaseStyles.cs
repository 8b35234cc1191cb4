/*
 * Loads WPF resource dictionaries from packaged XAML and builds colour schemes from them.
 * StyleName values resolve to relative XAML paths, and these become pack URIs for either the fixed
 * ProductLabel assembly or a caller-named one. LoadColorScheme loads the palette XAML and adds one
 * brush per row of two embedded CSV files, taking the colour from the scheme's column. It then
 * passes the result to BaseColorMapping.Apply, whose derived brushes copy those rows.
 * GetUpdatedStyle overrides entries in place, while MergeStyles builds a new dictionary and
 * rejects shared keys.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using Dalrotia.Spotlight.Bootstrapper.ProductLabel.Common.Interfaces;

namespace Dalrotia.Spotlight.Bootstrapper
{
    public class BaseStyles
    {
        public const string BaseStylesAssemblyName = "ProductLabel";
        
        #region fields
        private readonly Dictionary<StyleName, string> _resourceNames = new Dictionary<StyleName, string>
        {
            { StyleName.DarkColorScheme, "ColorSchemes/DarkScheme.xaml" },
            { StyleName.Images, "Images/Images.xaml" },
            { StyleName.Visuals, "visuals.xaml" },
            { StyleName.VectorGraphics, "VectorGraphics/VectorGraphics.xaml" },
            { StyleName.ColorPalette, "ColorSchemes/ColorPalette.xaml" },
    };
        #endregion


        #region IsColorScheme

        /// <summary>
        /// Check if specific style is StyleName color scheme
        /// </summary>
        /// <param name="styleName">StyleName</param>
        /// <returns>true / false</returns>
        protected bool IsColorScheme(StyleName styleName)
        {
            return styleName == StyleName.DarkColorScheme;
        }

        #endregion

        #region protected methods

        protected ResourceDictionary GetBaseStyle(StyleName resourceType)
        {
            return GetCustomStyle(resourceType, BaseStylesAssemblyName);
        }

        protected ResourceDictionary GetCustomStyle(StyleName styleName, string assemblyName)
        {
            // All five StyleName members have paths, so this fires only for an enum value without
            // an entry.
            if (!_resourceNames.ContainsKey(styleName))
            {
                throw new NotImplementedException(string.Format("{0} is not implemented", styleName));
            }

            return GetCustomStyle(_resourceNames[styleName], assemblyName);
        }

        protected ResourceDictionary GetCustomStyle(string resourceName, string assemblyName)
        {
            // Setting Source loads the XAML at once, so a wrong assembly or path throws here. The
            // URI joins the assembly name and the relative path, for example ProductLabel and
            // visuals.xaml.
            var bootstrapperStyle = new ResourceDictionary {
                Source = new Uri("pack://application:,,,/" + assemblyName + ";component/" + resourceName, UriKind.Absolute)
            };

            return bootstrapperStyle;
        }

        protected ResourceDictionary GetUpdatedStyle(ResourceDictionary baseStyle, ResourceDictionary newStyle)
        {
            baseStyle.BeginInit();
            try
            {
                foreach (var key in newStyle.Keys)
                {
                    // Add throws on an existing key, so a matching key is removed first; this lets
                    // newStyle's value win.
                    if (baseStyle.Contains(key))
                    {
                        baseStyle.Remove(key);
                    }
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
            var bootstrapperStyle = GetCustomStyle(StyleName.ColorPalette, assembly.GetName().Name);
            // Column 1 of each CSV row names the palette colour for the dark scheme; any other
            // StyleName selects column 2.
            var colorSet = styleName == StyleName.DarkColorScheme ? 1 : 2;
            bootstrapperStyle.BeginInit();
            try
            {
                var definitions = new[] { "CommonDefinitions.csv", "SingleDefinitions.csv" };
                foreach (var definition in definitions)
                {
                    // The resource is matched by name suffix, and the first match wins. If nothing
                    // matches, a null name reaches GetManifestResourceStream, which throws
                    // ArgumentNullException.
                    var assemblyResourceName = assembly.GetManifestResourceNames().FirstOrDefault(item => item.EndsWith(definition));
                    using (var stream = assembly.GetManifestResourceStream(assemblyResourceName))
                    {
                        using (var reader = new StreamReader(stream))
                        {
                            // CRLF is normalized so the last field carries no stray carriage
                            // return, and the first line is skipped as a header.
                            foreach (var line in reader.ReadToEnd().Replace("\r\n", "\n").Split('\n').Skip(1))
                            {
                                var fields = line.Split(';');

                                // Blank lines and rows too short to reach column 2 are ignored.
                                if (fields.Length < 3 || string.IsNullOrEmpty(fields[0]))
                                {
                                    continue;
                                }

                                // The row key gets a new brush made from the palette Color named
                                // in the chosen column; a row "a;b;c" with the dark scheme adds
                                // brush "a" from colour "b". A missing colour fails the unboxing,
                                // and a key repeated in either file fails Add.
                                bootstrapperStyle.Add(fields[0], new SolidColorBrush((Color)bootstrapperStyle[fields[colorSet]]));
                            }
                        }            
                    }
                }
                
            }
            finally
            {
                bootstrapperStyle.EndInit();
            }

            // Runs after the CSV brushes exist, because the derived brushes copy them.
            BaseColorMapping.Apply(bootstrapperStyle);

            return bootstrapperStyle;
        }

        protected ResourceDictionary MergeStyles(ResourceDictionary style1, ResourceDictionary style2)
        {
            var bootstrapperStyle = new ResourceDictionary();
            bootstrapperStyle.BeginInit();
            try
            {
                // Unlike GetUpdatedStyle, a key present in both inputs makes the second Add throw
                // instead of overriding.
                foreach (var key in style1.Keys)
                {
                    bootstrapperStyle.Add(key, style1[key]);
                }

                foreach (var key in style2.Keys)
                {
                    bootstrapperStyle.Add(key, style2[key]);
                }
            }
            finally
            {
                bootstrapperStyle.EndInit();
            }
            return bootstrapperStyle;
        }
        #endregion
    }
}
