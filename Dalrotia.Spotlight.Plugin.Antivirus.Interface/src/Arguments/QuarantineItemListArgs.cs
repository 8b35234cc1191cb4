/*
 * Serializable types for quarantine operations. They cover the item kind enum, a list of item
 * strings, a restore request that adds a whitelist flag, deletion counts and the enum of
 * password-protected areas.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments
{
    [Serializable]
    public enum QuarantineType
    {
        File,
        Mail,
        Url,
        Email,
        System
    }

    [Serializable]
    public class QuarantineItemListArgs : DefaultArgs
    {
        /// <summary>
        /// Not initialized, so Items stays null until a caller sets it.
        /// </summary>
        public List<string> Items { get; set; }
    }
 
    /// <summary>
    /// Inherits Items, so a restore request is the same string list with one added WhitelistItems
    /// flag.
    /// </summary>
    [Serializable]
    public class QuarantineRestoreArgs : QuarantineItemListArgs
    {
        public bool WhitelistItems { get; set; }
    }

    [Serializable]
    public class QuarantineDeleteResultArgs : DefaultArgs
    {
        /// <summary>
        /// Deleted and FailedToDelete are separate counts, and nothing here makes them add up to
        /// the size of the request.
        /// </summary>
        public int Deleted { get; set; }

        public int FailedToDelete { get; set;}
    }

    [Serializable]
    public class PasswordProtectionAreaArgs : DefaultArgs
    {
        public ProtectionArea Area { get; set; }
    }

    [Serializable]
    public enum ProtectionArea
    {
        Restore,
        Delete,
        Rescan,
        QuarantineRestore,
        QuarantineDelete,
        QuarantineRescan
    }
}
