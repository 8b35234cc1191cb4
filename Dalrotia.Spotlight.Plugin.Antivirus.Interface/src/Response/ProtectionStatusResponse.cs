/*
 * Serializable response carrying the overall antivirus status as a Maybe value, which may hold no
 * status.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using System;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response
{
	[Serializable]
	public class ProtectionStatusResponse : DefaultResponse
	{
		public Maybe<AntivirusOverallStatus> AntivirusStatus { get; set; }
	}
}
