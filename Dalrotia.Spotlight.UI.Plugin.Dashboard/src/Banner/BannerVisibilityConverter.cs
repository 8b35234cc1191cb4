/*
 * Turns two bound flags, a hidden flag followed by a visible flag, into a WPF Visibility for the
 * banner; conversion runs one way only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.Banner
{
    internal sealed class BannerVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Example: [false, true] gives Visible, while [true, true] or [false, false] gives
            // Hidden; a wrong count or a non-bool value gives UnsetValue, so the binding falls
            // back.
            if (values.Length == 2 && values[0] is bool isHidden && values[1] is bool isVisible)
            {
                if (isHidden)
                {
                    return Visibility.Hidden;
                }

                return isVisible ? Visibility.Visible : Visibility.Hidden;
            }

            return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
