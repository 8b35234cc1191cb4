/*
 * Formats an integer latency as display text with an " ms" suffix, so 42 becomes "42 ms". Non-int
 * input shows empty, and binding back throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Dalrotia.Spotlight.UI.Views.Pages.Privacy.Converters;

public class LatencyToStringConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is int val)
        {
            // A non-positive latency is treated as not measured: 0 or -5 shows an empty string
            // instead of "0 ms".
            if(val<=0) return string.Empty;
            return val.ToString()+" ms";
        }
        else
        {
            return string.Empty;
        }
        
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
