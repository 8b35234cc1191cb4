/*
 * Binding converter that maps a window state to a visibility: Maximized yields the configured
 * WhenMaximized value, and every other state yields its opposite. Conversion runs one way only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using WindowState = System.Windows.WindowState;

namespace Dalrotia.Spotlight.Core.Ui.DefaultStyles.Converters
{
    public sealed class WindowStateToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Defaults to Visible, the enum's zero value, so if left unset the element shows only when
        /// maximized.
        /// </summary>
        public Visibility WhenMaximized { get; set; }

        public object Convert(object      value,
                              Type        targetType,
                              object      parameter,
                              CultureInfo culture)
        {
            WindowState cast;

            if (value is WindowState)
            {
                cast = (WindowState) value;
            }
            else
            {
                // UnsetValue makes the binding fall back to its FallbackValue or the property
                // default, as for null or a non-WindowState source.
                return DependencyProperty.UnsetValue;
            }

            return cast == WindowState.Maximized ? WhenMaximized : Negate(WhenMaximized);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A two-way binding would throw here when writing back to its source.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Hidden is treated like Collapsed and becomes Visible, so Hidden as WhenMaximized shows
        /// the element whenever the window is not maximized.
        /// </summary>
        private static Visibility Negate(Visibility visibility) => visibility == Visibility.Visible ? 
                                                                     Visibility.Collapsed :
                                                                     Visibility.Visible;
    }
}
