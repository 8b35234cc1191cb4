namespace Dalrotia.EndpointProtection
{
    using System;
    using System.Linq;
    using System.Runtime.Serialization;

    /// <summary>
    /// Reply to a FirewallAlert. InspectId must equal that alert's InspectId for the answer to
    /// pair.
    /// </summary>
    [DataContract]
    public struct InspectAnswer
    {
        /// <summary>
        /// Any unique identifier same as taken from Alert
        /// </summary>
        [DataMember(Name = "inspectId")]
        public Int32 InspectId { get; set; }

        /// <summary>
        /// Inspect action that will be taken (See RuleAction)
        /// </summary>
        [DataMember(Name = "action")]
        public RuleAction Action { get; set; }
    };
}
