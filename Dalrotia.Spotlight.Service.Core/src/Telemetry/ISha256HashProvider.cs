namespace Dalrotia.Spotlight.Service.Core.Telemetry
{
    /// <summary>
    /// Hashes values that must not leave the machine as they are.
    /// </summary>
    public interface ISha256HashProvider
    {
        /// <summary>
        /// The SHA-256 of the UTF-8 text, as lower-case hex.
        /// </summary>
        string ComputeHash(string value);
    }
}
