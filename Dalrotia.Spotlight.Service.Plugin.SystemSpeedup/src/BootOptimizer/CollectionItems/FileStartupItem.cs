/*
 * Holds a file-based startup entry identified by ItemFileName: Equals compares only that name with
 * case-sensitive ordinal equality, and GetHashCode returns 0 for every instance, so equal items
 * always share a hash.
 */
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.BootOptimizer;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.CollectionItems
{
    public class FileStartupItem : StartupItemBase, IFileStartupItem
    {
        public string CmdArgs { get; set; }
        public string ItemFileName { get; set; }
        public string TargetFileName { get; set; }
        public string UserName { get; set; }
        public string BackupFile { get; set; }


        public override int GetHashCode()
        {
            return 0;
        }

        public override bool Equals(object obj)
        {
            var item = obj as FileStartupItem;
            if (item == null)
            {
                return false;
            }
            return ItemFileName.Equals(item.ItemFileName);
        }
    }
}
