/*
 * Declares access to quarantined items: listing them, deleting or restoring a batch named by
 * string identifiers, and events for items added or removed; a removal event carries only a
 * string.
 */
using System.Collections.Generic;

using Dalrotia.EndpointProtection;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Interfaces
{
    public interface IQuarantineApi
    {
        Functional.Result<List<QuarantineItem>, EpSdkError> GetItems();
        Functional.Result<bool, EpSdkError> Delete(List<string> items);
        Functional.Result<bool, EpSdkError> Restore(List<string> items);
        event System.EventHandler<QuarantineItem> ItemAdded;
        event System.EventHandler<string> ItemRemoved;
    }
}
