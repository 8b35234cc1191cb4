/*
 * Serializable response that adds a remediation status to the shared default response fields.
 */
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using System;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response
{
	[Serializable]
	public class RemediationResponse : DefaultResponse
	{
		public RemediationStatus Status { get; set; }
	}
}
