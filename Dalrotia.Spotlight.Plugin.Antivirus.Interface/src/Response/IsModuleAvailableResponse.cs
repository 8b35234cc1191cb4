/*
 * Serializable response reporting whether a module is available as a single flag.
 */
using Dalrotia.Spotlight.Common.Interface.Response;
using System;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response
{
	[Serializable]
	public class IsModuleAvailableResponse : DefaultResponse
	{
		public bool IsModuleAvailable { get; set; }
	}
}
