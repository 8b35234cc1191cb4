/*
 * Event data for CategoryItem.CheckingUnrecommended: the category being checked, plus localization
 * ids for the confirmation warning's message and description.
 */
using System;
using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.CollectionItems;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.Args
{
    public class CheckingUnrecommendedEventArgs : EventArgs
    {
        public CategoryItem Item { get; set; }
        public string WarningMessageLocId { get; set; }
        public string WarningDescriptionLocId { get; set; }
    }
}
