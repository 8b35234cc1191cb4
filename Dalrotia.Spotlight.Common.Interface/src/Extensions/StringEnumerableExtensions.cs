using System.Collections.Generic;
using System.Linq;

namespace Dalrotia.Spotlight.Common.Interface.Extensions
{
    public static class StringEnumerableExtensions
    {
        /// <summary>
        /// Drops null and empty strings.
        /// </summary>
        public static IEnumerable<string> NonEmpty(this IEnumerable<string> source)
            => source.Where(item => !string.IsNullOrEmpty(item));
    }
}
