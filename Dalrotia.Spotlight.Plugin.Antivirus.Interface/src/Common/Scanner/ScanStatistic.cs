/*
 * Counters collected for one scan as unsigned 64-bit values: files to scan, scanned, clean,
 * detected, excluded, errored, engine-repaired, and remediation successes and failures, plus
 * follow-up flags and the final scan status.
 */
namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Scanner
{
	public struct ScanStatistic
	{
		public ulong TotalAmountOfFilesToBeScanned { get; set; }
		public ulong ScannedFilesCount { get; set; }
		public ulong CleanFilesCount { get; set; }
		public ulong DetectedFilesCount { get; set; }
		public ulong ExcludedFilesCount { get; set; }
		public ulong ScanErrorFilesCount { get; set; }
		public ulong RepairedEngineFilesCount { get; set; }
		public ulong RemediationSuccessCount { get; set; }
		public ulong RemediationFailedCount { get; set; }
		public bool IsRebootNeeded { get; set; }
		public bool IsRestartOfRemediationAfterRebootNeeded { get; set; }
		public bool IsRescueMediumNeeded { get; set; }
		public ScanStatus EndScanStatus { get; set; }
	}
}
