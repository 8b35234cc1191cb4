/*
 * Formats a DateTime as a relative label for display, using the injected clock for the current
 * time and the injected translator for the wording. Times under a minute, an hour or a day old get
 * translated phrases; an older date on the previous calendar day gets "Yesterday"; anything older
 * gets the short date. The converter only works one way.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Utils.Timer;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Styles.Converter
{
    [ExportEx]    
    public class DateConverter : IValueConverter
    {
        private readonly IClock _clock;
        private readonly ITranslator _translator;

        public DateConverter(IClock clock, ITranslator translator)
        {
            _clock = clock;
            _translator = translator;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only string bindings are supported; any other target type throws instead of
            // returning a value.
            if (targetType != typeof(string))
            {
                throw new InvalidOperationException("The target must be a string");
            }

            DateTime date;
            if (value is DateTime)
            {
                date = (DateTime)value;
                // DateTime.MinValue is treated as "no date" and shows nothing, as does any value
                // that is not a DateTime.
                if (date == DateTime.MinValue)
                {
                    return string.Empty;
                }
            }
            else
            {
                return string.Empty;
            }

            var now = _clock.Now;
            // A future date gives a negative span, which is below one minute and therefore shows
            // as "JustNow".
            var span = now - date;

            if (span < TimeSpan.FromMinutes(1))
            {
                return _translator.Translate("JustNow");
            }
            if (span < TimeSpan.FromHours(1))
            {
                // The casts truncate, so a 90-minute span reports 1 hour and a 59.9-minute span
                // reports 59 minutes.
                return _translator.TranslatePlural("TimeSpanMinuteMore", (long)span.TotalMinutes);
            }
            if (span < TimeSpan.FromDays(1))
            {
                return _translator.TranslatePlural("TimeSpanHourMore", (long)span.TotalHours);
            }
            // This check is reached only once the span is at least a day, and it compares calendar
            // dates rather than elapsed time.
            if (date.Date == now.AddDays(-1).Date)
            {
                return _translator.Translate("Yesterday");
            }

            return date.ToShortDateString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
     }
}
