/*
 * Settings for a scan: archive handling with its limits, mode and excluded archive types, scan
 * type and heuristics level, cloud and repair switches, and what to do with infected files.
 */
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Scanner
{
	public struct ScanConfiguration
	{
		public bool IsArchiveScanEnabled { get; set; }
		public ulong ArchiveMaxSize { get; set; }
		public ulong ArchiveTotalMaxSize { get; set; }
		/// <summary>
		/// Unlike ArchivesSettings, the recursion and ratio limits here are ulong rather than uint,
		/// so copying them into ArchivesSettings needs an explicit cast.
		/// </summary>
		public ulong ArchiveMaxRecursion { get; set; }
		public ulong ArchiveMaxRatio { get; set; }
		public ulong ArchiveMaxCount { get; set; }
		public FileScanType FileScanType { get; set; }
		public HeuristicsLevel HeuristicsLevel { get; set; }
		public ArchiveScanMode ArchiveScanMode { get; set; }
		public List<ArchiveTypes> ExcludedArchiveTypes { get; set; }
		public bool IsProtectionCloudScanEnabled { get; set; }
		public bool IsEngineRepairEnabled { get; set; }
		public bool DeleteInfectedFile { get; set; }
		public bool QuarantineInfectedFileBeforeDeletion { get; set; }
        public bool PerformSystemCleanupBeforeRemediation { get; set; }
        public bool IsUrlCloudScanEnabled { get; set; }
	}
}
