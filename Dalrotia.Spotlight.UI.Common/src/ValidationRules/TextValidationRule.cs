/*
 * Checks text for blankness, then minimum length, then maximum length. The first failure picks a
 * localized message whose key starts with LocIdPrefix.
 */
using System.Globalization;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Resources;

namespace Dalrotia.Spotlight.UI.Common.ValidationRules
{
    public class TextValidationRule : ValidationRule
    {
        public string LocIdPrefix { private get; set; } = string.Empty;
        public int MinLength { private get; set; }
        /// <summary>
        /// The default is 0, so unless MaxLength is set, every non-blank text fails as too long.
        /// </summary>
        public int MaxLength { private get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // A value that is not a string counts as empty. Example: prefix "Name" looks up
            // "NameTxtValidationErrorEmpty".
            if (!(value is string text) || string.IsNullOrWhiteSpace(text))
                return new ValidationResult(false, TranslationManager.Instance.Translate($"{LocIdPrefix}TxtValidationErrorEmpty"));

            if (text.Length < MinLength)
                return new ValidationResult(false, TranslationManager.Instance.Translate($"{LocIdPrefix}TxtValidationErrorTooShort"));

            if (text.Length > MaxLength)
                return new ValidationResult(false, TranslationManager.Instance.Translate($"{LocIdPrefix}TxtValidationErrorTooLong"));

            return ValidationResult.ValidResult;
        }
    }
}
