/*
 * Picks a foreground brush from application resources, LowSeverityBrush for TrustLevel.Trusted and
 * DescriptionTextBrush otherwise; it returns null when no Application is running or the key is
 * missing, and the cast throws if the resource is not a SolidColorBrush.
 */
using DryIocAttributes;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.Converters
{
    [ExportEx]
    public class TrustLevelToForegroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (SolidColorBrush)Application.Current?.TryFindResource(
                value is TrustLevel trustLevel && trustLevel == TrustLevel.Trusted ? "LowSeverityBrush" : "DescriptionTextBrush");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
