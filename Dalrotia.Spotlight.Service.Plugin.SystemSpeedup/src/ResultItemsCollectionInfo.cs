/*
 * Describes one stored result collection by its name, the kind of result items it holds and an
 * optional checked flag; instances are saved as rows of the collections list table.
 */
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup
{
    public class ResultItemsCollectionInfo
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public ResultItemType ItemType { get; set; }
        public bool? Checked { get; set; }

        public override bool Equals(object obj)
        {
            return ((ResultItemsCollectionInfo)obj).Name.Equals(Name);
        }

        public override int GetHashCode()
        {
            return 1;
        }
    }
}
