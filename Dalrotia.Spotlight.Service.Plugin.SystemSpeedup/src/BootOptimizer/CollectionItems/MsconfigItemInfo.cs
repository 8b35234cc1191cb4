/*
 * Describes one entity by its MscEntityType, name and command, an integer registry root key, a
 * WOW64 flag, a backup file, a path and a user name.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.CollectionItems
{
    public class MsconfigItemInfo
    {
        public MscEntityType EntityType { get; set; }

        public string Name { get; set; }

        public string Command { get; set; }

        public int RegRootKey { get; set; }

        public bool IsWow64 { get; set; }

        public string BackupFile { get; set; }

        public string Path { get; set; }

        public string UserName { get; set; }
    }
}
