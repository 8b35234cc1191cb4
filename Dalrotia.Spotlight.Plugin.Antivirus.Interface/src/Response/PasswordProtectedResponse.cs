/*
 * Serializable response with one flag telling whether password protection is on.
 */
using Dalrotia.Spotlight.Common.Interface.Response;
using System;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response
{
	[Serializable]
	public class PasswordProtectedResponse : DefaultResponse
	{
		public bool IsPasswordProtected { get; set; }
	}
}
