using System.Linq;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// This enum defines responses from AMSI sensor.
    /// </summary>
    public enum AmsiRemediateResult
    {
        /// <summary>
        /// Block identified threat.
        /// </summary>
        Block,
        /// <summary>
        /// Restrict execution of the threat (run within a sandbox environment).
        /// </summary>
        Restrict,
        /// <summary>
        /// Move identified threat to quarantine.
        /// </summary>
        Quarantine
    }
}
