/*
 * Converts a TileKind into true when it carries the New flag, for showing a "new" badge. Any other
 * input returns DependencyProperty.UnsetValue, so the binding falls back to its fallback or
 * default value. The conversion is one-way only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Dalrotia.Spotlight.Core.Ui.Tiles.Converters
{
    internal sealed class TileKindToIsNewBadgeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is TileKind kind))
            {
                return DependencyProperty.UnsetValue;
            }

            return kind.HasFlag(TileKind.New);
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
