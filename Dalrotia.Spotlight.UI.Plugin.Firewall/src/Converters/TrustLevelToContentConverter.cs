/*
 * Maps a TrustLevel to localized text through the injected ITranslator: only TrustLevel.Trusted
 * gets the trusted key, and every other level, a null, or a value of another type is shown as
 * unknown. ConvertBack throws, so the binding is one-way.
 */
using DryIocAttributes;
using System;
using System.Globalization;
using System.Windows.Data;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.Converters
{
    [ExportEx]
    public class TrustLevelToContentConverter : IValueConverter
    {
        private readonly ITranslator _translator;

        public TrustLevelToContentConverter(ITranslator translator)
        {
            _translator = translator;
        }


        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return _translator.Translate(
                value is TrustLevel trustLevel && trustLevel == TrustLevel.Trusted
                    ? "FirewallAppRuleDetailsTrustLevelTrusted" : 
                    "FirewallAppRuleDetailsTrustLevelUnknown");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
