/*
 * Scales a non-negative byte count by steps of 1024 into a unit that keeps the value below 1024,
 * going at least as far as a requested minimum unit. It then maps that unit to a text key.
 * GetSizeFrom picks the value and unit and passes both to the constructor, and GetUnitText reads
 * the stored unit.
 */
using System;

namespace Dalrotia.Spotlight.Core.Ui.DefaultStyles.Converters
{
    internal readonly struct ByteSize
    {
        private readonly DataUnitType _unit;

        public double Value { get; }

        public static ByteSize GetSizeFrom(double value, DataUnitType minDataUnit = DataUnitType.Byte)
        {
            // Negative input is clamped to zero, which stays in bytes unless a higher minimum unit
            // is requested.
            var size = value < 0 ? 0 : value;
            var unitType = DataUnitType.Byte;

            var hasMinDataUnitBeenReached = minDataUnit == DataUnitType.Byte;

            // Loops while the value is still 1024 or more or the minimum unit is not yet reached;
            // 5,000,000 with the default gives 4882.8 KB, then 4.77 MB, and stops at MegaByte,
            // while 500 with minimum GigaByte divides three times to about 4.66e-7 GB.
            while (size >= 1024 || !hasMinDataUnitBeenReached)
            {
                size /= 1024;
                // Advancing with ++ relies on the enum members running in consecutive order from
                // Byte to YottaByte.
                unitType++;

                // Stops at YottaByte even if the value is still 1024 or more, so the result can
                // exceed 1024 there.
                if (unitType == DataUnitType.YottaByte)
                {
                    break;
                }

                if (unitType == minDataUnit)
                {
                    hasMinDataUnitBeenReached = true;
                }
            }

            return new ByteSize(size, unitType);
        }

        public ByteSize(double value, DataUnitType unit)
        {
            Value = value;

            _unit = unit;
        }

        public string GetUnitText()
        {
            string text = string.Empty;

            // Yields a key name for the unit label rather than display text; a unit outside these
            // cases gives an empty string.
            switch (_unit)
            {
                case DataUnitType.Byte:
                    text = "SizeUnitByte";
                    break;

                case DataUnitType.KiloByte:
                    text = "SizeUnitKB";
                    break;

                case DataUnitType.MegaByte:
                    text = "SizeUnitMB";
                    break;

                case DataUnitType.GigaByte:
                    text = "SizeUnitGB";
                    break;

                case DataUnitType.TeraByte:
                    text = "SizeUnitTB";
                    break;

                case DataUnitType.PetaByte:
                    text = "SizeUnitPB";
                    break;

                case DataUnitType.ExaByte:
                    text = "SizeUnitEB";
                    break;

                case DataUnitType.ZettaByte:
                    text = "SizeUnitZB";
                    break;

                case DataUnitType.YottaByte:
                    text = "SizeUnitYB";
                    break;
            }

            return text;
        }
    }
}
