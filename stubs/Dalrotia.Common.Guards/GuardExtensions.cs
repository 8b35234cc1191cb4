// Replaces the extension form of the maker's Dalrotia.Common.Guards checks (value.NotNull(name), or with no name).
namespace Dalrotia.Common.Guards
{
    /// <summary>
    /// The same checks as Guard, called on the value itself; kept apart from Guard because a
    /// "using static Guard" does not bring extension methods in as plain calls.
    /// </summary>
    public static class GuardExtensions
    {
        public static T NotNull<T>(this T value, string parameterName = null) => Guard.NotNull(value, parameterName);

        public static string NotNullOrEmpty(this string value, string parameterName) =>
            Guard.NotNullOrEmpty(value, parameterName);

        public static System.Collections.Generic.ICollection<T> NotNullOrEmpty<T>(this System.Collections.Generic.ICollection<T> value, string parameterName) =>
            Guard.NotNullOrEmpty(value, parameterName);

        public static string NotNullOrWhitespace(this string value, string parameterName = null) =>
            Guard.NotNullOrWhitespace(value, parameterName);
    }
}
