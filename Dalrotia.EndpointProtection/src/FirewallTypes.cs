using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// Provides possible actions for traffic filtering.
    /// </summary>
    public enum FilterAction
    {
        /// <summary>
        /// Carry on default action.
        /// </summary>
        CarryOn,
        /// <summary>
        /// Block the current traffic request.
        /// </summary>
        Block,
        /// <summary>
        /// Allow the current traffic request.
        /// </summary>
        Allow
    }
    /// <summary>
    /// Provides a verdict for the traffic connection.
    /// </summary>
    public enum FirewallTrustLevel
    {
        /// <summary>
        /// Firewall has no trust level for connection.
        /// </summary>
        Unknown = 99,
        /// <summary>
        /// Firewall considers the connection clean.
        /// </summary>
        Clean = 0,
        /// <summary>
        /// Firewall considers the connection risky.
        /// </summary>
        Suspicious = 1
    }
    /// <summary>
    /// Type of the network connection.
    /// </summary>
    public enum ConnectionDirection
    {
        /// <summary>
        /// Incoming connection.
        /// </summary>
        In,
        /// <summary>
        /// Outgoing connection.
        /// </summary>
        Out
    }
    /// <summary>
    /// <para>Type of the connection inspection request.</para>
    /// <para>
    ///   <see cref="Inspect"/> asks to inspect the connection.
    ///   <see cref="Reinspect"/> asks to reinspect the connection.
    /// </para>
    /// </summary>
    public enum FirewallInspectType
    {
        /// <summary>
        /// Inspection enabled.
        /// </summary>
        Inspect,
        /// <summary>
        /// Reinspection enabled.
        /// </summary>
        Reinspect
    }
}
