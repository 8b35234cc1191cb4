/*
 * Serializable response holding an optional installation status, left null when no status is set.
 */
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using System;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response
{
	[Serializable]
	public class InstallationStatusResponse : DefaultResponse
	{
		public InstallationStatus? Status { get; set; }
	}
}
