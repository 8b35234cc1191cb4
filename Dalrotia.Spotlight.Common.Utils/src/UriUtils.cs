/*
 * Builds a query string from a dictionary in its enumeration order, joining pairs with & and
 * escaping keys and values with Uri.EscapeDataString.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dalrotia.Common.Guards;

namespace Dalrotia.Spotlight.Common.Utils
{
    public static class UriUtils
    {
        public static string ConvertToQueryString(Dictionary<string, string> queryParameters)
        {
            Guard.NotNull(queryParameters, "queryParameters");

            var bld = new StringBuilder();
            // Null or whitespace keys are dropped, and an empty value yields a bare key, so {a: "1
            // 2", b: ""} gives a=1%202&b.
            foreach (var kvp in queryParameters.Where(kvp => !string.IsNullOrWhiteSpace(kvp.Key)))
            {
                if (bld.Length > 0)
                {
                    bld.Append('&');
                }

                bld.Append(System.Uri.EscapeDataString(kvp.Key));
                if (!string.IsNullOrEmpty(kvp.Value))
                {
                    bld.Append('=');
                    bld.Append(System.Uri.EscapeDataString(kvp.Value));
                }
            }

            return bld.ToString();
        }
    }
}
