/*
 * Binding converter that passes a double through only when it is strictly greater than zero. Zero,
 * negatives, null and non-double values become DependencyProperty.UnsetValue, so the target
 * property falls back to its default.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Dalrotia.Spotlight.UI.Plugin.Ncp.Converters
{
    internal sealed class NegativeToUnsetValueConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double number && number > 0)
            {
                return number;
            }

            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Conversion works one way only, so a two-way binding throws here.
            throw new NotSupportedException();
        }

        #endregion
    }
}
