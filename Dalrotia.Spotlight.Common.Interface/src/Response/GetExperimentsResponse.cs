/*
 * Response listing experiments; the list stays null unless the sender assigns it.
 */
namespace Dalrotia.Spotlight.Common.Interface.Response
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class GetExperimentsResponse : DefaultResponse
    {
        public List<Experiment> Experiments { get; set; }
    }
}
