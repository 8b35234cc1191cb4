using System;
using System.Linq;

namespace Dalrotia.Spotlight.Common.Interface.Extensions
{
    public static class UriExtensions
    {
        /// <summary>
        /// Joins the path to the uri's path with one slash between them; an empty path leaves the
        /// uri as it is.
        /// </summary>
        public static Uri AppendPath(this Uri uri, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return uri;
            }

            var builder = new UriBuilder(uri);
            builder.Path = builder.Path.TrimEnd('/') + "/" + path.TrimStart('/');
            return builder.Uri;
        }

        /// <summary>
        /// Appends query text, given with or without its leading '?', after the uri's query.
        /// </summary>
        public static Uri AppendQuery(this Uri uri, string query)
        {
            if (string.IsNullOrEmpty(query))
            {
                return uri;
            }

            var builder = new UriBuilder(uri);
            var existing = builder.Query.TrimStart('?');
            builder.Query = existing.Length == 0 ? query.TrimStart('?') : existing + "&" + query.TrimStart('?');
            return builder.Uri;
        }

        /// <summary>
        /// Adds name=value (both escaped) to the query. When the name is there already, Append adds
        /// it again, KeepExisting leaves the uri as it is and Replace sets the value of the first
        /// occurrence and drops the others.
        /// </summary>
        public static Uri AppendQueryParam(this Uri uri, string name, string value, WhenExists whenExists = WhenExists.Append)
        {
            var parameter = Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(value ?? string.Empty);
            var builder = new UriBuilder(uri);
            var parts = builder.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            var exists = parts.Any(part => IsParameter(part, name));

            if (exists && whenExists == WhenExists.KeepExisting)
            {
                return uri;
            }

            if (exists && whenExists == WhenExists.Replace)
            {
                var index = parts.FindIndex(part => IsParameter(part, name));
                parts = parts.Where((part, i) => i == index || !IsParameter(part, name)).ToList();
                parts[index] = parameter;
            }
            else
            {
                parts.Add(parameter);
            }

            builder.Query = string.Join("&", parts);
            return builder.Uri;
        }

        public static bool HasSameHostWith(this Uri uri, Uri other)
            => other != null && string.Equals(uri.Host, other.Host, StringComparison.OrdinalIgnoreCase);

        private static bool IsParameter(string part, string name)
            => Uri.UnescapeDataString(part.Split('=')[0]) == name;
    }
}
