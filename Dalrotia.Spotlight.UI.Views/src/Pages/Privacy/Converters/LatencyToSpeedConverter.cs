/*
 * Turns an integer latency into a speed label for display. Values up to 150 read Fast, up to 300
 * Medium, and anything higher Slow. Binding back throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Dalrotia.Spotlight.UI.Views.Pages.Privacy.Converters;

public class LatencyToSpeedConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var val =0 ;
        if (value is int i)
        {
            val = i;
        }
        else
        {
            // Only a boxed int passes, so null, a long or a double shows nothing.
            return string.Empty;
        }
        // Zero and negative values also land here, so 0 reads Fast. For example, 150 gives Fast,
        // 300 gives Medium and 301 gives Slow.
        if (val<=150)
        {
            return "Fast";
        }
        else if (val<=300)
        {
            return "Medium";
        }
        else
        {
            return "Slow";
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
