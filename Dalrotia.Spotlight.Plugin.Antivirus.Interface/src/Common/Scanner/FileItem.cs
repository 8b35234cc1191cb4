/*
 * Pairs a scanned file path with its scan result.
 */
namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Scanner
{
	public struct FileItem
	{
		public FileScanResult ScanResult { get; set; }
		public string FilePath { get; set; }
	}
}
