// Replaces the maker's Dalrotia.Common.Guards library: argument checks that throw and otherwise hand the value back.
using System;
using System.Collections.Generic;

namespace Dalrotia.Common.Guards
{
    public static class Guard
    {
        public static T NotNull<T>(T value, string parameterName)
        {
            if (value == null)
            {
                throw new ArgumentNullException(parameterName);
            }

            return value;
        }

        public static string NotNullOrEmpty(string value, string parameterName)
        {
            NotNull(value, parameterName);
            if (value.Length == 0)
            {
                throw new ArgumentException("Value must not be empty.", parameterName);
            }

            return value;
        }

        public static ICollection<T> NotNullOrEmpty<T>(ICollection<T> value, string parameterName)
        {
            NotNull(value, parameterName);
            if (value.Count == 0)
            {
                throw new ArgumentException("Collection must not be empty.", parameterName);
            }

            return value;
        }

        public static string NotNullOrWhitespace(string value, string parameterName)
        {
            NotNull(value, parameterName);
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException("Value must not be empty or white space.", parameterName);
            }

            return value;
        }

        public static T IsOfType<T>(object value, string parameterName)
        {
            if (value is T typed)
            {
                return typed;
            }

            throw new ArgumentException($"Value must be of type {typeof(T).FullName}.", parameterName);
        }

        public static TimeSpan NotNegative(TimeSpan value, string parameterName)
        {
            if (value < TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException(parameterName, value, "Value must not be negative.");
            }

            return value;
        }
    }
}
