/*
 * Lists, restores and deletes quarantine items by string identifiers. ItemsChanged signals changes
 * to the list.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    public interface IAntivirusQuarantine
    {
        event EventHandler<EventArgs> ItemsChanged;

        List<QuarantineItem> GetQuarantineItems();

        /// <summary>
        /// whitelistItems is passed along with the restore, and the outcome comes back as an args
        /// object.
        /// </summary>
        RestoreResultArgs RestoreItems(List<string> itemsToRestore, bool whitelistItems);

        QuarantineDeleteResultArgs DeleteItems(List<string> itemsToDelete);
    }
}
