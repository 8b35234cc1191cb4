/*
 * Builds the splash screen's three brushes once, in the constructor, from the color scheme saved
 * under the current user's registry settings. ReadColorScheme parses the text that
 * ReadFromRegistry returns. A failed read, a missing key or unparsable text all end in Dark, so
 * the dark palette is the default. Each hex literal becomes a Color through WPF's ColorConverter.
 */
using System;
using System.Windows;
using Dalrotia.Spotlight.Common.ProductLabel.Base;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Core.Enums;
using Microsoft.Win32;
using Serilog;
using System.IO;
using System.Windows.Media;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Settings;

namespace Dalrotia.Spotlight.UI.Views.Splash
{
    /// <summary>
    ///   ViewModel that prepares the brushes for the SplashScreenView's current theme
    /// </summary>
    public sealed class SplashScreenViewModel
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<SplashScreenViewModel>();

        public SplashScreenViewModel()
        {
            // Only Dark picks the dark palette; every other parsed scheme gets the light colors.
            bool isDarkMode = ReadColorScheme() == ColorScheme.Dark;
            BackgroundColor = new SolidColorBrush(FromArgb(isDarkMode ? "#1B2428" : "#FFFFFF"));
            SpinnerBackgroundColor = new SolidColorBrush(FromArgb(isDarkMode ? "#3C4651" : "#F8F8F8"));
            TextForegroundColor = new SolidColorBrush(FromArgb(isDarkMode ? "#98A0A9" : "#6A727A"));
        }

        public SolidColorBrush BackgroundColor { get; }

        public SolidColorBrush SpinnerBackgroundColor { get; }

        public SolidColorBrush TextForegroundColor { get; }

        private string ReadFromRegistry()
        {
            try
            {
                // GetValue returns the "Dark" default when the value name is absent, and null when
                // the key itself is absent, which the null check below handles.
                object value = Microsoft.Win32.Registry.GetValue(Path.Combine(ProductDefinitions.UserRegKey, SettingsSections.UserInterface.ToString()), "ColorScheme", "Dark");
                if (value != null)
                {
                    return Convert.ToString(value);
                }

                _logger.Debug("Color scheme value was not found.");
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Reading color scheme from registry failed.");
            }

            // Reached on a missing key or a thrown exception.
            return "Dark";
        }

        private ColorScheme ReadColorScheme()
        {
            if (!EnumValues.TryParse<ColorScheme>(ReadFromRegistry(), out var value))
            {
                return ColorScheme.Dark;
            }

            return value;
        }

        private Color FromArgb(string value)
        {
            // A null conversion result becomes default(Color) instead of an exception.
            return ConvertHexToColor(value).GetValueOrDefault();
        }

        private Color? ConvertHexToColor(string value)
        {
            return ColorConverter.ConvertFromString(value) as Color?;
        }
    }
}
