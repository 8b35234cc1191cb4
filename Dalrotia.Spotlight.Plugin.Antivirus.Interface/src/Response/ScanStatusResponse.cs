/*
 * Serializable response describing a scan by run status, scan name and scan state, on top of the
 * default response fields.
 */
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using System;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response
{
	[Serializable]
	public class ScanStatusResponse : DefaultResponse
	{
		public ScanRunStatus RunStatus { get; set; }
		public string ScanName { get; set; }
		public AntivirusScanState State { get; set; }
	}
}
