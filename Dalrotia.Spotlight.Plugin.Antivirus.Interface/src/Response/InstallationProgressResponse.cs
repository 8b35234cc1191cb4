/*
 * Serializable response with an optional installation progress; null means it carries no progress
 * value.
 */
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using System;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response
{
    [Serializable]
    public class InstallationProgressResponse : DefaultResponse
    {
        public InstallationProgress? Progress { get; set; }
    }
}
