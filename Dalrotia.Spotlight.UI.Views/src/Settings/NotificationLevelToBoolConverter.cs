using System;
using System.Globalization;
using System.Windows.Data;
using Dalrotia.Spotlight.Common.Utils.Notifications;
using Dalrotia.Common.Guards;

namespace Dalrotia.Spotlight.UI.Views.Settings
{
    /// <summary>
    /// Converter that converts an enum value into a bool and conversely 
    /// </summary>
    public class NotificationLevelToBoolConverter : IValueConverter
    {
        /// <summary>
        /// Converts from a <see cref="NotificationLevel"/> value into a bool based on a given parameter
        /// <returns>The binding's target value</returns>
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both value and parameter must be NotificationLevel; the guard rejects anything else,
            // so the parameter has to be given as a typed enum, not a string.
            NotificationLevel levelFromValue = Guard.IsOfType<NotificationLevel>(value, nameof(value));
            NotificationLevel levelFromParam = Guard.IsOfType<NotificationLevel>(parameter, nameof(parameter));
            // True when the bound level equals the level this control represents, as with one
            // radio button per level.
            return levelFromValue == levelFromParam;
        }

        /// <summary>
        /// Converts from a bool to a <see cref="NotificationLevel"/> value
        /// <returns>The binding's source value</returns>
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter level is what gets written back to the source when this control is
            // selected.
            NotificationLevel color = Guard.IsOfType<NotificationLevel>(parameter, nameof(parameter));

            // When the control becomes unchecked nothing is written, leaving the level set by
            // whichever control was checked.
            if (!Guard.IsOfType<bool>(value, nameof(value)))
            {
                return Binding.DoNothing;
            }

            return color;
        }
    }
}
