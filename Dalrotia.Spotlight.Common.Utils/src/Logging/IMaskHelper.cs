namespace Dalrotia.Spotlight.Common.Utils.Logging
{
    /// <summary>
    /// Helper to mask sensitive data
    /// </summary>
    public interface IMaskHelper
    {
        /// <summary>
        /// Masks sensitive data in Json string
        /// </summary>
        /// <param name="jsonInput">The json input.</param>
        /// <param name="jsonKeys">The json keys.</param>
        /// <returns></returns>
        string MaskJsonValue(string jsonInput, params string[] jsonKeys);

        /// <summary>
        /// Masks sensitive data in given string
        /// </summary>
        /// <param name="input">Input string</param>
        /// <returns>masked output string</returns>
        string Mask(string input);
    }
}
