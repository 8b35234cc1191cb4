using System;

namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// Comparisons of floating-point values that allow for rounding: values closer than Tolerance
    /// count as equal.
    /// </summary>
    public static class FloatUtils
    {
        public const double Tolerance = 1e-6;

        public static bool IsNearlyZero(this double value) => Math.Abs(value) < Tolerance;

        public static bool NearlyEquals(this double value, double other) => IsNearlyZero(value - other);
    }
}
