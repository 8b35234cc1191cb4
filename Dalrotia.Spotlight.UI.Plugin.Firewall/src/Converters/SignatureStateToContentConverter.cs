/*
 * Turns a firewall app's SignatureState into localized display text through the injected
 * ITranslator, using one resource key per known state; ConvertBack throws, so the binding is
 * one-way.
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
    public class SignatureStateToContentConverter : IValueConverter
    {
        private readonly ITranslator _translator;

        public SignatureStateToContentConverter(ITranslator translator)
        {
            _translator = translator;
        }


        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is SignatureState signatureState)
            {
                switch (signatureState)
                {
                    case SignatureState.Valid:
                        return _translator.Translate("FirewallAppRuleDetailsDigitalSignatureValid");
                    case SignatureState.Invalid:
                        return _translator.Translate("FirewallAppRuleDetailsDigitalSignatureInvalid");
                }
            }

            // Reached for any SignatureState other than Valid or Invalid and for null or
            // non-SignatureState values, so every input yields a translated "not available"
            // string.
            return _translator.Translate("FirewallAppRuleDetailsDigitalSignatureNotAvailable");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
