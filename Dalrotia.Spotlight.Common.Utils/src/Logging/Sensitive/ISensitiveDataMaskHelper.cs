namespace Dalrotia.Spotlight.Common.Utils.Logging.Sensitive
{
    /// <summary>
    /// Helper to mask sensitive data.
    /// </summary>
    public interface ISensitiveDataMaskHelper
    {
        /// <summary>
        /// Masks payload of JSON string.
        /// </summary>
        /// <param name="jsonString">Json string to be masked.</param>
        /// <returns>Masked output string.</returns>
        string MaskJsonPayload(string jsonString);

        /// <summary>
        /// Masks Authorization value.
        /// </summary>
        /// <param name="value">Authorization value.</param>
        /// <returns>Masked Authorization value.</returns>
        string MaskAuthorizationHeader(string value);
    }
}
