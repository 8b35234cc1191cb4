/*
 * Maps an issue Severity to a foreground brush, which is white for each of the three mapped levels
 * and transparent for values that are not a Severity.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Dalrotia.Spotlight.Common.Interface.Issues;

namespace Dalrotia.Spotlight.UI.Styles.Converter
{
    public class SeverityToForeground : IValueConverter
    {
        /// <summary>
        /// Each severity gets its own white brush instance, shared by every binding that uses this
        /// converter; a Severity outside these three keys makes the lookup throw.
        /// </summary>
        private static readonly Dictionary<Severity, Brush> _fgBrush = new Dictionary<Severity, Brush>
        {
            { Severity.Good, new SolidColorBrush(Colors.White) },
            { Severity.Warning, new SolidColorBrush(Colors.White) },
            { Severity.Bad, new SolidColorBrush(Colors.White) }
        };

        private static readonly Brush _none = new SolidColorBrush(Colors.Transparent);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Severity state;
            if(value is Severity)
            { 
                state = (Severity) value;
            }
            else
            { 
                // Only a non-Severity input takes this path, so that text becomes invisible.
                return _none;
            }

            return _fgBrush[state];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
