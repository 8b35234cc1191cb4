/*
 * Mutable value type describing one quarantined file: original path, quarantine item name,
 * malware, group id, OS, engine and VDF versions, UTC time, type and SHA-256.
 */
using System;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Quarantine
{
	public struct QuarantineItem
	{
		public string OriginalPath { get; set; }
		public string QuaItemName { get; set; }
		public string Malware { get; set; }
		public string GroupId { get; set; }
		public string Os { get; set; }
		public string EngineVersion { get; set; }
		public string VdfVersion { get; set; }
		public DateTime UtcTime { get; set; }
		public QuaType Type { get; set; }
		public string Sha256 { get; set; }
	}
}
