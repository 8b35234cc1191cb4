/*
 * Returns the host of an absolute URI, or else the lower-cased text before the first slash; blank
 * input gives an empty string.
 */
using System;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common
{
    public static class NetProtectionHelper
    {
        public static string GetDomain(string uri)
        {
            if (string.IsNullOrWhiteSpace(uri))
            {
                return string.Empty;
            }

            if (Uri.TryCreate(uri, UriKind.Absolute, out var myUri))
            {
                return myUri.Host;
            }

            // E.g. "Example.com/path" has no scheme, so it gives "example.com".
            var index = uri.IndexOf('/');
            var length = index == -1
                ? uri.Length
                : index;

            return uri.Substring(0, length).ToLower();
        }
    }
}
