/*
 * Response carrying an optional findings list, where Maybe separates having no result from an
 * empty list.
 */
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Interface.Response
{
    using Dalrotia.Functional;
    using Dalrotia.Spotlight.Common.Interface.Issues;

    [System.Serializable]
    public class BackgroundScannerGetFindingsResponse : DefaultResponse
    {
        public Maybe<List<Finding>> Findings { get; set; }
    }
}
