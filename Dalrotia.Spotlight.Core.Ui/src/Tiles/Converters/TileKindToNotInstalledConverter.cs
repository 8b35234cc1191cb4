/*
 * Converts a TileKind into true when it lacks the Installed flag, so bindings can style tiles that
 * are not installed. A value that is not a TileKind yields DependencyProperty.UnsetValue, and
 * converting back throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Dalrotia.Spotlight.Core.Ui.Tiles.Converters
{
    internal sealed class TileKindToNotInstalledConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is TileKind kind))
            {
                return DependencyProperty.UnsetValue;
            }

            return kind.HasFlag(TileKind.Installed) == false;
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
