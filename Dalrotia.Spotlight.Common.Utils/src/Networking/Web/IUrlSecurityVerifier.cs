/*
 * Returns a boolean security verdict for a single URI.
 */
using System;

namespace Dalrotia.Spotlight.Common.Utils.Networking.Web
{
    public interface IUrlSecurityVerifier
    {
        bool IsSecure(Uri uri);
    }
}
