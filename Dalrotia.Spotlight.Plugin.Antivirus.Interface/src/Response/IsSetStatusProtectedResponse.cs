/*
 * Serializable response with a single boolean flag, exposed under the name Password.
 */
using Dalrotia.Spotlight.Common.Interface.Response;
using System;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response
{
    [Serializable]
    public class IsSetStatusProtectedResponse : DefaultResponse
    {
        public bool Password { get; set; }
	}
}
