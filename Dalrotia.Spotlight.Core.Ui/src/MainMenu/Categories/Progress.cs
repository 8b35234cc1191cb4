using System;

namespace Dalrotia.Spotlight.Core.Ui.MainMenu.Categories
{
    /// <summary>
    /// Possible progress state of the operation
    /// </summary>
    public readonly struct Progress
    {
        public static readonly Progress Min = 0;
        public static readonly Progress Max = 100;

        /// <summary>
        /// An operation that has just started: progress at its start.
        /// </summary>
        public static readonly Progress Started = Min;

        private readonly int _value;

        /// <summary>
        /// Private so every Progress comes through the implicit conversion from int, which enforces
        /// the range.
        /// </summary>
        private Progress(int value)
        {
            // Both ends are inclusive, so 0 and 100 are valid; -1 or 101 throw.
            if (value < 0 || value > 100)
            {
                throw new ArgumentOutOfRangeException(nameof(value), @"Only values in range [0..100] are accepted.");
            }

            _value = value;
        }

        public static implicit operator int(Progress p) => p._value;

        public static implicit operator Progress(int value) => new Progress(value);
    }
}
