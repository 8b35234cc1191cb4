/*
 * Maps a bool to a button style from the application's resources for one-way bindings: true picks
 * PrimaryButton, false picks SecondaryButton, and null comes back when no Application exists.
 */
namespace Dalrotia.Spotlight.UI.Plugin.GameBooster.Converters
{
    using System;
    using System.Windows;
    using System.Windows.Data;

    [ValueConversion(typeof(bool), typeof(Style))]
    internal class FeatureStatusToButtonStyleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Application.Current?.Resources[(bool)value ? "PrimaryButton" : "SecondaryButton"];
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
