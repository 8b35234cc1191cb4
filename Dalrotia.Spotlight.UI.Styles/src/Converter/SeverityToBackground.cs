/*
 * Maps an issue Severity to a background brush from the application's resources, returning a
 * transparent brush for anything that is not a Severity.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Dalrotia.Spotlight.Common.Interface.Issues;

namespace Dalrotia.Spotlight.UI.Styles.Converter
{
    public class SeverityToBackground : IValueConverter
    {
        /// <summary>
        /// Filled once when the class is first used; if no Application exists then, each entry
        /// holds a null brush. Only Good, Warning and Bad are keys, so any other Severity value
        /// makes the indexer throw.
        /// </summary>
        private static readonly Dictionary<Severity, Brush> _bgBrush = new Dictionary<Severity, Brush>
        {
            { Severity.Good, (Brush)Application.Current?.Resources["GoodStateIconBrush"] },
            { Severity.Warning, (Brush)Application.Current?.Resources["WarningStateBgBrush"] },
            { Severity.Bad, (Brush)Application.Current?.Resources["BadStateBgBrush"] }
        };

        /// <summary>
        /// This single transparent instance is shared by every conversion of a non-Severity value.
        /// </summary>
        private static readonly Brush _none = new SolidColorBrush(Colors.Transparent);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Severity state;
            if (value is Severity)
            {                
                state = (Severity)value;
            }
            else
            {               
                return _none;
            }

            // Looks up the static brush map; the same brush instances are returned for every
            // binding.
            return _bgBrush[state];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
