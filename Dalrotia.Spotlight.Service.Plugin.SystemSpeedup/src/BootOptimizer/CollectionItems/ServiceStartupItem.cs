/*
 * Holds a service startup entry; Equals compares only ItemName, case-sensitively, and the constant
 * hash of 0 keeps equal items in one hash bucket.
 */
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.BootOptimizer;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.CollectionItems
{
    public class ServiceStartupItem : StartupItemBase, IServiceStartupItem
    {
        public bool IsShadowCopyProtected { get; set; }
        public string ItemName {get; set;}

        public override int GetHashCode()
        {
            return 0;
        }

        public override bool Equals(object obj)
        {
            var item = obj as ServiceStartupItem;
            if (item == null)
            {
                return false;
            }
            return ItemName.Equals(item.ItemName);
        }
    }
}
