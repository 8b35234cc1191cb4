/*
 * Chooses a button style resource from a command and a trial flag. It gives the primary style only
 * when there is no command and the flag is not true, and the secondary style otherwise.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.Converters
{
	internal class StatusBarCommandAndTrialToButtonStyleConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			var command = values[0] as ICommand;
			// A missing or non-boolean value counts as not trial.
			var isTrial = values[1] as bool? == true;

			// Returns null when there is no running application.
			return Application.Current?.Resources[command == null && !isTrial ? "PrimaryButton" : "SecondaryButton"];
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
