/*
 * A WPF multi-value converter that turns a current item and its list into translated page status
 * text. It passes the PaginationPageStatus format a one-based index and the list count. Only
 * one-way conversion is supported.
 */
using Dalrotia.Spotlight.Common.Interface;
using System;
using System.Collections;
using System.Globalization;
using System.Windows.Data;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.Converters
{
    [ExportEx, TransientReuse]
    internal sealed class CurrentPageIndexConverter : IMultiValueConverter
    {
        private readonly ITranslator _translator;

        public CurrentPageIndexConverter(ITranslator translator)
        {
            _translator = translator;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns an empty string when fewer than two values arrive, when the item is null, or
            // when the second value is not an IList.
            if (values.Length < 2 || values[0] == null || !(values[1] is IList collection))
            {
                return string.Empty;
            }

            // An item that is not found gives IndexOf -1, which is clamped to 0 and shows as the
            // first page. For example, index 1 in 5 items formats with 2 and 5.
            var currentIndex = Math.Max(0, collection.IndexOf(values[0]));

            return _translator.TranslateFormat("PaginationPageStatus", currentIndex + 1, collection.Count);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
