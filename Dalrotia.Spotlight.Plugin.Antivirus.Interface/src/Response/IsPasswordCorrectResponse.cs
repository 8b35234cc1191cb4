/*
 * Serializable response whose single flag tells whether a supplied password was correct.
 */
using Dalrotia.Spotlight.Common.Interface.Response;
using System;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response
{
    [Serializable]
    public class IsPasswordCorrectResponse : DefaultResponse
    {
		public bool Correct { get; set; }
	}
}
