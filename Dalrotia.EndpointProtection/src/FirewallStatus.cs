/*
 * Data-contract struct reporting a running flag and six unsigned counters, each serialized under
 * the camel-case name in its DataMember attribute.
 */
using System.Runtime.Serialization;

namespace Dalrotia.EndpointProtection {
	[DataContract]
	public struct FirewallStatus {
		[DataMember(Name = "isRunning")]
		public bool IsRunning { get; set; }
		/// <summary>
		/// Each counter is a uint, holding 0 to 4294967295, so no negative value can be carried.
		/// </summary>
		[DataMember(Name = "sentryTotals")]
		public uint SentryTotals { get; set; }
		[DataMember(Name = "driverOverrides")]
		public uint DriverOverrides { get; set; }
		[DataMember(Name = "driverErrors")]
		public uint DriverErrors { get; set; }
		[DataMember(Name = "engineTotals")]
		public uint EngineTotals { get; set; }
		[DataMember(Name = "engineErrors")]
		public uint EngineErrors { get; set; }
		[DataMember(Name = "engineSuccess")]
		public uint EngineSuccess { get; set; }
	}
}
