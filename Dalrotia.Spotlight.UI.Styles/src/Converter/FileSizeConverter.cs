using System;
using System.Globalization;
using System.Windows.Data;
using Dalrotia.Spotlight.Core.Ui.DefaultStyles.Converters;
using Dalrotia.Spotlight.UI.Resources;

namespace Dalrotia.Spotlight.UI.Styles.Converter
{
    /// <summary>
    /// Shows a byte count in the largest fitting unit with up to two decimals and the translated
    /// unit, e.g. 1536 gives "1.5 KB". A DataUnitType parameter sets the smallest unit used.
    /// </summary>
    public sealed class FileSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var minDataUnit = parameter is DataUnitType unit ? unit : DataUnitType.Byte;
            var sizeInfo = DataUnit.GetDataSizeInfo(value, minDataUnit);
            var unitText = TranslationManager.Instance.Translate(DataUnit.GetUnitTranslationString(sizeInfo.Unit));
            return $"{sizeInfo.Size.ToString("0.##", culture)} {unitText}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
