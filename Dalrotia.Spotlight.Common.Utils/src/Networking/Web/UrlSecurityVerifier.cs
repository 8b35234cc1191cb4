/*
 * Accepts a URI only over HTTPS, and only when its host, compared case-insensitively, is the
 * listed domain or a subdomain of it. The leading dot in the suffix makes a host such as
 * xvendor.example fail.
 */
using System;

using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Networking.Web
{
    [ExportEx(typeof(IUrlSecurityVerifier))]
    internal sealed class UrlSecurityVerifier : IUrlSecurityVerifier
    {
        public bool IsSecure(System.Uri uri)
        {
            return uri.Scheme.Equals("https", StringComparison.OrdinalIgnoreCase) &&
                   (uri.Host.Equals("vendor.example", StringComparison.OrdinalIgnoreCase) ||
                    uri.Host.EndsWith(".vendor.example", StringComparison.OrdinalIgnoreCase));
        }
    }
}
