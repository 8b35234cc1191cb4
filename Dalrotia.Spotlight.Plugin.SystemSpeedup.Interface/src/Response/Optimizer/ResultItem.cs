/*
 * Result data shared by categories and items. ResultItemsCommonData holds the backend and the
 * default checked state, ResultItem adds an id, a category and a checked state, and four
 * subclasses add file, registry, database or boot details.
 */
using System;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.DuplicateFileFinder;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer
{
    [Serializable]
    public class ResultItemsCommonData
    {
        public ResultItemBackend Backend { get; set; }
        public bool DefaultChecked { get; set; }
    }
    
    [Serializable]
    public class ResultItem : ResultItemsCommonData
    {
        /// <summary>
        /// Id together with CategoryId gives the same pair of values that SetItemCheckedArgs
        /// carries to address one item.
        /// </summary>
        public long Id { get; set; }
        public string CategoryId { get; set; }
        public bool Checked { get; set; }
    }

    [Serializable]
    public class FileResultItem : ResultItem
    {
        public long Size { get; set; }
        public string Path { get; set; }
        public string FileName { get; set; }
        public string FullFileName { get; set; }
        public long ItemsCount { get; set; }
        public int Attributes { get; set; }
        public DateTime ModifiedTime { get; set; }
    }

    [Serializable]
    public class RegistryResultItem : ResultItem
    {
        public string Item { get; set; }
        public string Key { get; set; }
    }

    [Serializable]
    public class DatabaseResultItem : ResultItem
    {
        public string Database { get; set; }
        public long Size { get; set; }
    }

    [Serializable]
    public class BootResultItem : ResultItem
    {
        /// <summary>
        /// BootStoreId is kept separate from the inherited Id; both are longs, like
        /// BootStoreItem.Id.
        /// </summary>
        public long BootStoreId { get; set; }
        public string Title { get; set; }
        public string Icon { get; set; }
    }
}
