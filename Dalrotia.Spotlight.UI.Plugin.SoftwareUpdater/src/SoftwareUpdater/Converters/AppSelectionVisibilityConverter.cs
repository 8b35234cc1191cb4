/*
 * Multi-value converter that maps three bools to a Visibility. When the third value is true the
 * element collapses. Otherwise it is Visible unless fixing is in progress and not yet fixed, in
 * which case it is Hidden and keeps its layout space.
 */
using ServiceStack;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Converters
{
    public class AppSelectionVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(Visibility))
            {
                throw new ArgumentException($"Only {nameof(Visibility)} type is allowed as nameof{targetType}");
            }

            if (values.Any(x => x == DependencyProperty.UnsetValue))
            {
                return DependencyProperty.UnsetValue;
            }

            var (isFixing, isFixed, shouldBeDisplayed) = Deconstruct(values);

            if (shouldBeDisplayed)
            {
                return Visibility.Collapsed;
            }

            // Examples: fixing true with fixed false gives Hidden, while (true, true) and (false,
            // false) both give Visible.
            return !isFixing || isFixed ? Visibility.Visible : Visibility.Hidden;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The third value is matched as requirementsMissing and returned in third position.
        /// Anything other than exactly three bools throws an ArgumentException that lists what
        /// arrived.
        /// </summary>
        private static (bool, bool, bool) Deconstruct(object[] values)
        {
            if (values.Length == 3 &&
                values[0] is bool isFixing &&
                values[1] is bool isFixed &&
                values[2] is bool requirementsMissing)
            {
                return (isFixing, isFixed, requirementsMissing);
            }

            var valuesString = values.Select(v => $@"{v}, ").Join();

            throw new ArgumentException($"Values should be of types: bool, bool, bool, but were: {valuesString}");
        }
    }
}
