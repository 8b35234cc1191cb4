/*
 * Answers a request for one operating system property by name. The name is looked up in a
 * case-insensitive table that maps the OsPropertyList names to getters reading
 * Environment.OSVersion, the current region or the current culture. Each getter is also public for
 * direct calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace Dalrotia.Oxygen.Ncp.Bridge.Api.Product
{
    public static class OsPropertyHandler
    {
        public static string Process(string osProperty)
        {
            // The table is rebuilt on every call, and nothing is kept between calls.
            var osPropertyHandlerMap = ConstructOsPropertyHandlerMap();
            Func<string> handler;
            // A null name makes TryGetValue throw ArgumentNullException instead of returning an
            // empty string.
            if (!osPropertyHandlerMap.TryGetValue(osProperty, out handler))
            {
                // An unknown name yields an empty string rather than an error, so a caller cannot
                // tell it from a property whose value is empty, such as a blank service pack.
                return string.Empty;
            }

            return handler();
        }

        public static string GetOsPlatform()
        {
            return Environment.OSVersion.Platform.ToString();
        }

        public static string GetOsVersion()
        {
            return Environment.OSVersion.Version.ToString();
        }

        public static string GetOsServicePack()
        {
            return Environment.OSVersion.ServicePack;
        }

        public static string GetOsCountryCode()
        {
            // Gives the three-letter ISO region code from the current region settings, for example
            // "USA".
            return RegionInfo.CurrentRegion.ThreeLetterISORegionName;
        }

        public static string GetOsLanguageCode()
        {
            return CultureInfo.CurrentCulture.ThreeLetterISOLanguageName;
        }

        private static Dictionary<string, Func<string>> ConstructOsPropertyHandlerMap()
        {
            // OrdinalIgnoreCase lets "platform" or "PLATFORM" match "Platform".
            StringComparer stringComparerObj = System.StringComparer.OrdinalIgnoreCase;
            return new Dictionary<string, Func<string>>(stringComparerObj)
            {
                {OsPropertyList.OsPropertyPlatform, GetOsPlatform},
                {OsPropertyList.OsPropertyVersion, GetOsVersion},
                {OsPropertyList.OsPropertyServicePack, GetOsServicePack},
                {OsPropertyList.OsPropertyCountryCode, GetOsCountryCode},
                {OsPropertyList.OsPropertyLanguageCode, GetOsLanguageCode},
            };
        }
    }
}
