/*
 * One-way WPF converter that maps true to the application resource InfiniteProgressBarStyle and
 * maps anything else to null.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Converter
{
    [ValueConversion(typeof(bool), typeof(Style))]
    public class ProgressBarToInfiniteStyleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only Style targets are accepted; binding to any other property type throws instead
            // of returning a wrong value.
            if (targetType != typeof(Style))
            {
                throw new InvalidOperationException("The target must be a Style");
            }

            System.Windows.Application application = System.Windows.Application.Current;
            
            // With no current Application there are no resources to look up, so null is returned
            // and the default style stays.
            if (application == null)
                return null;

            if (value is bool val && val)
            {
                return (Style) application.FindResource("InfiniteProgressBarStyle");
            }

            // A false, null or non-bool value gives null, so the bound Style falls back to its
            // default.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion back is not supported, so the converter can only be used in one-way
            // bindings.
            throw new NotSupportedException();
        }
    }
}
