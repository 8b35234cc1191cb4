/*
 * Checks that an integer input lies within Min and Max, both inclusive.
 */
using System.Globalization;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Resources;

namespace Dalrotia.Spotlight.UI.Common.ValidationRules
{
    public class RangeValidationRule : ValidationRule
    {
        public int Min { get; set; }
        public int Max { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Text that cannot be parsed counts as 0. With Min = 1, "abc" fails; with Min = 0, it
            // passes.
            if (!int.TryParse(value.ToString(), out var integer))
                integer = 0;

            if (integer <= Max && integer >= Min) return ValidationResult.ValidResult;

            var result = TranslationManager.Instance.Translate("BasicRangeErrorTemplate");

            // Example: Min 1, Max 10 and input "15" fail, and the template is filled with 1 and
            // 10. An empty translation still fails, just with no message.
            return string.IsNullOrEmpty(result)
                ? new ValidationResult(false, string.Empty)
                : new ValidationResult(false, string.Format(result, Min, Max));
        }
    }
}
