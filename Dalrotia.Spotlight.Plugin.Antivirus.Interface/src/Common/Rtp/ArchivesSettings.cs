/*
 * Archive scanning settings: an enable flag plus limits on size, total size, recursion depth,
 * ratio and count.
 */
namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Rtp
{
	public struct ArchivesSettings
	{
		public bool IsArchiveScanEnabled { get; set; }
		public ulong ArchiveMaxSize { get; set; }
		public ulong ArchiveTotalMaxSize { get; set; }
		public uint ArchiveMaxRecursion { get; set; }
		public uint ArchiveMaxRatio { get; set; }
		public ulong ArchiveMaxCount { get; set; }
	}
}
