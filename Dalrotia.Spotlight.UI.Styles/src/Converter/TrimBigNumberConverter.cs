/*
 * Formats an int count for a string target, capping the text at Limit followed by a plus sign.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Dalrotia.Spotlight.UI.Styles.Converter
{
    public sealed class TrimBigNumberConverter : IValueConverter
    {
        public int Limit { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int count;

            // Other target types, or values that are not ints (null included), return UnsetValue
            // so the binding falls back.
            if (targetType == typeof(string) && value is int)
            {
                count = (int)value;
            }
            else
            {
                return DependencyProperty.UnsetValue;
            }

            // With Limit 99, 150 gives "99+" and 99 gives "99"; Limit is 0 unless set, so any
            // positive count shows "0+".
            return count > Limit ? $"{Limit}+" : count.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
