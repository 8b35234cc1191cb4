/*
 * Defines keys for a dummy plugin's settings; most are human-readable captions with spaces, while
 * the last two come from nameof and equal their identifiers.
 */
namespace Dalrotia.Spotlight.Common.Utils.Configuration.Plugin
{
    public static class DummyPluginKeys
    {
        /// <summary>
        /// The "(UAC)" suffix is plain text and part of the key itself.
        /// </summary>
        public const string FirstSetting = "First setting (UAC)";

        public const string SecondSetting = "Second setting (UAC)";

        public const string ThirdSetting = "Third setting";

        public const string ForthSetting = "Forth setting";

        public const string ImmediateChangeSetting = "Immediate change setting";

        public const string UacSetting = "UAC-required setting";

        public const string ChangingTextSetting = "Setting with value-dependent caption";

        public const string RecursionDepth = nameof(RecursionDepth);

        public const string FileTemplate = nameof(FileTemplate);
    }
}
