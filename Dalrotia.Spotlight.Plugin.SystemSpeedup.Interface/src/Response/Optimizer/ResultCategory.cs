/*
 * Summary of one result category: its id and item type, the count and size of all items and of
 * checked items, and a nullable Checked that can hold null as well as true or false, unlike
 * ResultItem.Checked.
 */
using System;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments.Optimizer;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer
{
    [Serializable]
    public class ResultCategory : ResultItemsCommonData
    {
        public string CategoryId { get; set; }
        public bool? Checked { get; set; }
        public ResultItemType ItemType { get; set; }
        public long ItemsCount { get; set; }
        public long ItemsSize { get; set; }
        public long ItemsChecked { get; set; }
        public long ItemsCheckedSize { get; set; }
    }
}
