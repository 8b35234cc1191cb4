/*
 * Defines what a shred run reports when it ends. RemainingEntry pairs a path with a DeletionError
 * code. FileShredderFinishedEventArgs carries those entries, the list of deleted paths and the
 * shredder method used.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments
{
    [Serializable]
    public enum DeletionError
    {
        /// <summary>
        /// Zero is the default of the enum, so a RemainingEntry whose Reason is never set reads as
        /// None.
        /// </summary>
        None = 0,
        FileOrFolderNotFound,
        FileFailed,
        FolderFailed,
        FileRenameFailed,
        FolderRenameFailed,
        FileNotAllowed,
        FileSystemAttribute,
        FolderNotAllowed,
        FolderSystemAttribute,
        Canceled,
        NoError,
        Success,
        Undefined,
        NotAttempted,
        NotFound,
        InUse,
        AccessCheck,
        GeneralError,
        ExcludedFile,
        ExcludedFolder,
        NotAllowedToDeleteFile,
        NotAllowedToDeleteFolder,
        RenameFileFailed,
        RenameFolderFailed,
        RenameFileFailedAccessError,
        RenameFolderFailedAccessError
    }

    [Serializable]
    public class RemainingEntry
    {
        public DeletionError Reason { get; set; }
        public string Path { get; set; }
    }

    /// <summary>
    /// Event arguments for 'FinishedEventHandler' event.
    /// </summary>
    [Serializable]
    public sealed class FileShredderFinishedEventArgs : DefaultArgs
    {
        /// <summary>
        /// Not created here, so it is null until the sender assigns a list.
        /// </summary>
        public List<RemainingEntry> RemainingFilesAndFolders { get; set; }

        /// <summary>
        /// List with the processed files and folders it is required when "Canceled".
        /// </summary>
        public List<string> DeletedFilesAndFolders { get; set; }
        /// <summary>
        /// Left unset, this reads as BasicRandom1Pass, the ShredderMethod member with value zero.
        /// </summary>
        public ShredderMethod UsedShredderMethod { get; set; }
    }
}
