/*
 * Declares the quarantine service contract. Files enter through CopyToQuarantine or
 * MigrateToQuarantine, are listed by GetItems, and leave by restore or delete. OnItemAdded carries
 * the new QuarantineItem, while OnItemRemoved carries only a string.
 */
using System;
using System.Collections.Generic;
using MessageRpc.Net;
using Dalrotia.EndpointProtection;

namespace Dalrotia.EndpointProtection
{
    public interface IQuarantine
    {
        void CopyToQuarantine(string filePath, string malware, QuaType type, string engineVersion, string vdfVersion);

        void MigrateToQuarantine(string originalFilePath, string currentFilePath, string malware);

        /// <summary>
        /// addToExclusionList defaults to true, so omitting it requests the exclusion. Both restore
        /// variants are marked Admin.
        /// </summary>
        [Security(SecurityLevel.Admin)]
        void RestoreFromQuarantine(string item, bool addToExclusionList = true);

        [Security(SecurityLevel.Admin)]
        void RestoreFromQuarantineToPath(string item, string destinationPath, bool addToExclusionList = true);

        [Security(SecurityLevel.User)]
        void DeleteFromQuarantine(string item);

        List<QuarantineItem> GetItems();

        event EventHandler<QuarantineItem> OnItemAdded;

        event EventHandler<String> OnItemRemoved;
    }
}
