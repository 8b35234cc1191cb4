/*
 * Repository contract that loads IExclusionItem entries. Adding an item and removing an item each
 * return a bool result.
 */
using System.Collections.Generic;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Interfaces
{
    public interface IExclusionItemRepository
    {
        IEnumerable<IExclusionItem> LoadItems();

        bool AddItem(IExclusionItem item);

        bool RemoveItem(IExclusionItem item);
    }
}
