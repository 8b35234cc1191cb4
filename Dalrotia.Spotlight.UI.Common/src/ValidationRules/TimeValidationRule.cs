/*
 * Accepts any text that DateTime.TryParse can read.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Resources;

namespace Dalrotia.Spotlight.UI.Common.ValidationRules
{
    public class TimeValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // This overload parses with the thread's current culture. A null value fails.
            if (DateTime.TryParse((string)value, out _))
                return ValidationResult.ValidResult;

            return new ValidationResult(false, TranslationManager.Instance.Translate("TxtValidationErrorIncorrectTimeFormat"));
        }
    }
}
