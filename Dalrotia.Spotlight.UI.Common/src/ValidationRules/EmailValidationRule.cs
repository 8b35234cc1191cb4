/*
 * Checks an email field. An empty field passes, so the field is optional. Other text must parse as
 * a mail address.
 */
using System;
using System.Globalization;
using System.Net.Mail;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Resources;

namespace Dalrotia.Spotlight.UI.Common.ValidationRules
{
    public class EmailValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            try
            {
                // Only the exact empty string counts as empty here. Whitespace goes on to the
                // parser.
                if (value == null || string.Empty.Equals(value))
                    return ValidationResult.ValidResult;

                var email = new MailAddress(value.ToString());

                if (!string.IsNullOrWhiteSpace(email.Address))
                    return ValidationResult.ValidResult;
            }
            catch (FormatException) { }

            return new ValidationResult(false, TranslationManager.Instance.Translate("IncorrectEmailHint"));
        }
    }
}
