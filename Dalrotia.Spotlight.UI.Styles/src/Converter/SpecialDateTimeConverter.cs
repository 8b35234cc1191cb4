/*
 * Formats a DateTime as a relative label using the shared TranslationManager, measured against the
 * current UTC time. There is no "yesterday" step: anything at least a day old is shown as a short
 * date.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Dalrotia.Spotlight.UI.Resources;

namespace Dalrotia.Spotlight.UI.Styles.Converter
{
    public class SpecialDateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A missing or non-DateTime value shows a "not available" text instead of an empty
            // string.
            if (value == null || !(value is DateTime))
            {
                return TranslationManager.Instance.Translate("ValueNotAvailable");
            }

            DateTime date = (DateTime)value;
            // The value's Kind is not checked, so a local time is compared as if it were UTC; a
            // future time gives a negative span and reads as "just now".
            TimeSpan diff = DateTime.UtcNow - date; 
            if (diff < TimeSpan.FromMinutes(1))
            {
                return TranslationManager.Instance.Translate("AvQuarantineDateJustNow");
            }
            if (diff < TimeSpan.FromHours(1))
            {
                // Truncating casts mean 119 minutes reports 1 hour once past the hour threshold,
                // and 59.9 minutes reports 59.
                return TranslationManager.Instance.TranslatePlural("TimeSpanMinuteMore", (long)diff.TotalMinutes);
            }
            if (diff < TimeSpan.FromDays(1))
            {
                return TranslationManager.Instance.TranslatePlural("TimeSpanHourMore", (long)diff.TotalHours);
            }

            return date.ToShortDateString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
