/*
 * Outcome of remediating one file: path, malware and quarantine group, whether it succeeded, and
 * flags for rescue medium, reboot, restart after reboot and a config change.
 */
namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Rtp
{
	public struct RemediationItem
	{
		public string FilePath { get; set; }
		public string MalwareName { get; set; }
		public string QuarantineGroupId { get; set; }
		public bool IsGeneric { get; set; }
		public bool Success { get; set; }
		public bool RescueMediumNeeded { get; set; }
		public bool RebootNeeded { get; set; }
		public bool IsRestartOfRemediationAfterRebootNeeded { get; set; }
		public bool ConfigWasChanged { get; set; }
	}
}
