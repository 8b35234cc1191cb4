/*
 * Holds a registry startup entry. Two items are equal when UserName, Value and IsWow64 all match,
 * with case-sensitive string comparison; Key and Title are not compared. The constant hash stays
 * consistent with that Equals.
 */
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.BootOptimizer;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.CollectionItems
{
    public class RegistryStartupItem : StartupItemBase, IRegistryStartupItem
    {
        public string Key { get; set; }
        public bool IsWow64 { get; set; }
        public string UserName { get; set; }
        public string Value { get; set; }

        public override int GetHashCode()
        {
            return 0;
        }

        public override bool Equals(object obj)
        {
            var item = obj as RegistryStartupItem;
            if (item == null)
            {
                return false;
            }
            return (UserName.Equals(item.UserName)) &&
                   (Value.Equals(item.Value)) &&
                   (IsWow64 == item.IsWow64);
        }
    }
}
