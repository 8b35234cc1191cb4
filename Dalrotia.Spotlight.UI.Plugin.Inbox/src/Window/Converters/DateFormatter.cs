/*
 * Converts a DateTime for display, comparing it with the injected clock. The result is the
 * translated Today or Yesterday text, or otherwise a short date string.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.UI.Resources;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Converters
{
    [ExportEx]
    internal sealed class DateFormatter : IValueConverter
    {
        private readonly ITranslationManager _translationManager;
        private readonly IClock _clock;

        public DateFormatter(ITranslationManager translationManager, IClock clock)
        {
            _translationManager = translationManager;
            _clock = clock;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime dateTime)
            {
                return Convert(dateTime);
            }
            // Input that is not a DateTime yields UnsetValue, so the binding uses its fallback or
            // default value.
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way conversion is supported.
            throw new NotSupportedException();
        }

        private string Convert(DateTime dateTime)
        {
            // Only calendar dates are compared. Any time on the clock's current day gives Today,
            // and any time on the day before gives Yesterday.
            DateTime local = dateTime.Date;
            DateTime now = _clock.Now.Date;

            if (local == now)
            {
                return _translationManager.Translate("Today");
            }
            if (local == now.AddDays(-1))
            {
                return _translationManager.Translate("Yesterday");
            }
            // Older and future dates use the current thread culture's short date pattern, not the
            // culture argument.
            return dateTime.ToShortDateString();
        }
    }
}
