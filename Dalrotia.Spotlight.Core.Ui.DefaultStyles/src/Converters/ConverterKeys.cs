/*
 * Defines resource keys for value converters as ComponentResourceKeys tied to the ConverterKeys
 * type. A converter stored in a resource dictionary under typeof(ConverterKeys) and the same id
 * string is found through these fields.
 */
using System.Windows;

namespace Dalrotia.Spotlight.Core.Ui.DefaultStyles.Converters
{
    public static class ConverterKeys
    {
        /// <summary>
        /// Lookups match by type and id, not by reference, so a fresh key per call is enough.
        /// </summary>
        static ResourceKey Key(string key) => new ComponentResourceKey(typeof(ConverterKeys), key);

        public static readonly ResourceKey BoolToVisibilityConverter        = Key("BoolToVisibilityConverter");
        public static readonly ResourceKey InverseBoolToVisibilityConverter = Key("InverseBoolToVisibilityConverter");
        public static readonly ResourceKey EmptyStringToVisibilityConverter = Key("EmptyStringToVisibilityConverter");
        public static readonly ResourceKey BrushToColorConverter            = Key("BrushToColorConverter");
        public static readonly ResourceKey FileSizeConverter                = Key("FileSizeConverter");
        public static readonly ResourceKey SpecialDateTimeConverter         = Key("SpecialDateTimeConverter");
        public static readonly ResourceKey NullToCollapsedConverter         = Key("NullToCollapsedConverter");
    }
}
