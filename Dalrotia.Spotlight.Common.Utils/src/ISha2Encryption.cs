namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// Whether Windows verifies SHA-2 code signatures.
    /// </summary>
    public interface ISha2Encryption
    {
        bool IsSupported();
    }
}
