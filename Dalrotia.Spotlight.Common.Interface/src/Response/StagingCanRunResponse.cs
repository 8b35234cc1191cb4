/*
 * Response carrying one boolean CanRun flag, false by default.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Response
{
    [Serializable]
    public class StagingCanRunResponse : DefaultResponse
    {
        public bool CanRun { get; set; }
    }
}
