/*
 * Converts a SolidColorBrush to its Color for one-way bindings, copying the alpha, red, green and
 * blue channels.
 */
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Dalrotia.Spotlight.UI.Views.Converter
{
	[ValueConversion(typeof(SolidColorBrush), typeof(Color))]
	public class BrushToColorConverter : IValueConverter
	{
		public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
		{
			var brush = value as SolidColorBrush;
			if (brush != null)
			{
				return Color.FromArgb(brush.Color.A, brush.Color.R, brush.Color.G, brush.Color.B);
			}

			// Values that are not a SolidColorBrush, including null, pass through unchanged.
			return value;
		}

		public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
		{
			throw new System.NotSupportedException();
		}
	}
}
