/*
 * Formats versions for reporting and maps a null, None or blank input to a default of "N/A". The
 * Version overload wraps its argument in a Maybe and hands it to the Maybe overload, which prints
 * the version through ToString.
 */
using System;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Common.Updater.Utils
{
    public static class VersionExtensions
    {
        public static string ToVersionString(this Version version, string defaultVersionString = "N/A")
        {
            return (version != null ? (Maybe<Version>)version : Maybe<Version>.None)
                .ToVersionString(defaultVersionString);
        }

        public static string ToVersionString(this Maybe<Version> version, string defaultVersionString = "N/A")
        {
            return version.Match(
                (v) => ToFourNumberString(v, defaultVersionString),
                () => defaultVersionString);
        }

        public static string ToVersionString(this string version, string defaultVersionString = "N/A")
        {
            return !string.IsNullOrWhiteSpace(version) ? version : defaultVersionString;
        }

        private static string ToFourNumberString(Version version, string defaultVersionString)
        {
            // Version.ToString prints only the components that are defined, so new Version(1, 2)
            // prints "1.2", not four numbers.
            var stringRepresentation = version.ToString();
            return !string.IsNullOrWhiteSpace(stringRepresentation) ? stringRepresentation : defaultVersionString;
        }
    }
}
