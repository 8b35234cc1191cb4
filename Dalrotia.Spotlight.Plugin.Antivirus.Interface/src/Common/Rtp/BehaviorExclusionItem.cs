/*
 * Records one behavior exclusion with its info, process and parent paths, malware name and
 * timestamp.
 */
using System;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Rtp
{
	public struct BehaviorExclusionItem
	{
		public string ExclusionInfo { get; set; }
		public string ProcessPath { get; set; }
		public string ParentProcessPath { get; set; }
		public string MalwareName { get; set; }
		public DateTime TimeStamp { get; set; }
	}
}
