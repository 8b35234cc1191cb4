/*
 * Computes a vertical tooltip offset from two bound heights, control height first and tooltip
 * height second.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Dalrotia.Spotlight.UI.Styles.Converter
{
    public class TopToolTipVerticalOffsetConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not a boxed double makes the cast throw, and the catch turns that
            // into 0.
            try
            {
                // A wrong value count or an unset binding also yields 0 instead of an error.
                if (values.Length != 2 ||
                    values[0] == DependencyProperty.UnsetValue ||
                    values[1] == DependencyProperty.UnsetValue)
                {
                    return 0d;
                }

                var controlHeight = (double)values[0];
                var toolTipHeight = (double)values[1];

                // For control 20 and tooltip 30: -((30 - 10) / 2) - 20 / 2 = -10 - 10 = -20.
                return -((toolTipHeight - 10) / 2) - (controlHeight / 2);
            }
            catch
            {
                return 0d;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
