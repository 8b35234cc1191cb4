/*
 * Property names that OsPropertyHandler accepts. Lookups ignore case, so these spellings are the
 * canonical form rather than the only accepted one.
 */
using System;

namespace Dalrotia.Oxygen.Ncp.Bridge.Api.Product
{
    public class OsPropertyList
    {
        public static readonly string OsPropertyPlatform = "Platform";
        public static readonly string OsPropertyVersion = "Version";
        public static readonly string OsPropertyServicePack = "ServicePack";
        public static readonly string OsPropertyCountryCode = "CountryCode";
        public static readonly string OsPropertyLanguageCode = "LanguageCode";
    }
}
