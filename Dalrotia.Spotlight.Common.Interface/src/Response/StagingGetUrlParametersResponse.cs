/*
 * Response carrying an array of string pairs as value tuples.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Response
{
    [Serializable]
    public class StagingGetUrlParametersResponse : DefaultResponse
    {
        public (string, string)[] Parameters { get; set; }
    }
}
