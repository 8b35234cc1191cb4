/*
 * Hides secret values in text by replacing each one with "..." followed, for long values, by its
 * last five characters. MaskJsonValue finds the string values of the given JSON keys with a
 * regular expression and runs Mask on each.
 */
using System.Text;
using System.Text.RegularExpressions;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Logging
{
    [ExportEx(typeof(IMaskHelper))]
    public class MaskHelper : IMaskHelper
    {
        private const int MinimumValueLength = 30;
        private const int VisibleCharLength = 5;

        public string MaskJsonValue(string jsonInput, params string[] jsonKeys)
        {
            if (string.IsNullOrEmpty(jsonInput))
            {
                return jsonInput;
            }

            // Keys are inserted as regex syntax, not as literal text, so a key such as "a.b" also
            // matches "axb".
            string joinedJsonKeys = string.Join(")|(?:", jsonKeys);

            // Group 1 captures the quoted key, the colon and any whitespace; group 2 captures a
            // quoted string value, including escaped quotes. Numbers, objects and other non-string
            // values do not match and are left unchanged.
            string pattern = "(\"(?:(?:" + joinedJsonKeys + "))\"\\s*:\\s*)(\"(?:[^\"\\\\]|\\\\.)*\")";

            string input = jsonInput;

            // Trim removes the surrounding quotes before masking, and the quotes are added back
            // around the masked text.
            return Regex.Replace(input, pattern, match => match.Groups[1].Value + "\"" + Mask(match.Groups[match.Groups.Count - 1].Value.Trim('\"')) + "\"");
        }

        public string Mask(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return input;
            }

            var sb = new StringBuilder("...");

            // A 40-character value becomes "..." plus its last 5 characters, while a value of 30
            // characters or fewer becomes just "...".
            if (input.Length > MinimumValueLength)
            {
                sb.Append(input.Substring(input.Length - VisibleCharLength));
            }

            return sb.ToString();
        }
    }
}
