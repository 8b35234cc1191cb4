/*
 * Raw data for a web content category match: URL, numeric category ids, process id and path, and
 * an integer origin.
 */
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common
{
    public struct InfoOnWebContentCategoryMatch
    {
        public string Url { get; set; }
        public List<int> Categories { get; set; }
        public int ProcessId { get; set; }
        public string ProcessPath { get; set; }
        public int Origin { get; set; }
    }
}
