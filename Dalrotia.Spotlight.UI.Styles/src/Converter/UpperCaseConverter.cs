/*
 * Upper-cases a bound string for display; only the forward direction is supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Dalrotia.Spotlight.UI.Styles.Converter
{
    public class UpperCaseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A target type other than string throws instead of converting.
            if (targetType != typeof(string))
            {
                throw new InvalidOperationException("The target must be a string");
            }

            // Null and non-string values show as an empty string.
            if (!(value is string))
            {
                return string.Empty;
            }

            // ToUpper without arguments uses the current culture's casing rules.
            return ((string)value).ToUpper();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
