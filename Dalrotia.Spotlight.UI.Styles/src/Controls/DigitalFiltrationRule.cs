using System.Linq;

namespace Dalrotia.Spotlight.UI.Styles.Controls
{
    public class DigitalFiltrationRule : ITextInputFiltrationRule
    {
        /// <summary>
        /// A null input throws. Example: "12a-3" becomes "123". char.IsDigit also accepts non-ASCII
        /// Unicode decimal digits.
        /// </summary>
        public string Filter(string input)
        {
            // Remove all characters from input string that are not digits.
            return new string(input.Where(char.IsDigit).ToArray());
        }
    }
}
