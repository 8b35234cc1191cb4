/*
 * Response carrying one boolean, ShouldStartFlow, which is false by default.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Response
{
    [Serializable]
    public class ShouldStartFlowResponse : DefaultResponse
    {
        public bool ShouldStartFlow { get; set; }
    }
}
