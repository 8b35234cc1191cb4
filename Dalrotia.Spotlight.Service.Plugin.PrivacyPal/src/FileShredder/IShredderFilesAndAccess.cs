using System.Collections.Generic;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;

namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.FileShredder
{
    /// <summary>
    /// Pairs a path with the result of its access check.
    /// </summary>
    public struct AccessInfo
    {
        public string Path;
        public DeletionError Access;
    }

    /// <summary>
    /// Check results split into folders and files, as Prepare returns them.
    /// </summary>
    public struct AccessInfos
    {
        public AccessInfo[] Folders;
        public AccessInfo[] Files;
    }

    /// <summary>
    /// Expanded paths plus the total byte size of the files found.
    /// </summary>
    public struct ExpandedPathsInfo
    {
        public string[] Folders;
        public string[] Files;
        public long AccumulatedFileSize;
    }

    /// <summary>
    /// None: item is shredded. Self: only the path itself is skipped. SelfAndRecursive: the path
    /// and everything below it are skipped.
    /// </summary>
    public enum Exclusion
    {
        None,
        Self,
        SelfAndRecursive
    }

    /// <summary>
    /// Every method taking a sessionId checks or expands paths for that session.
    /// </summary>
    public interface IShredderFilesAndAccess
    {
        /// <summary>
        /// returns a list of check results for each given path
        /// </summary>
        AccessInfos Prepare(List<string> paths, bool deleteHiddenFiles, int sessionId);

        /// <summary>
        /// returns a list of files and folders to shred
        /// </summary>
        ExpandedPathsInfo Expand(AccessInfos items, bool deleteHiddenFiles, int sessionId);

        /// <summary>
        /// returns paths for all folders
        /// </summary>
        IEnumerable<string> ExpandFolderTree(string path, bool deleteHiddenFolder, int sessionId);

        /// <summary>
        /// returns paths for all files in the directory tree
        /// </summary>
        IEnumerable<string> EnumerateFiles(string path, bool deleteHiddenFolder, int sessionId);

        /// <summary>
        /// checks wether the user can delete a folder and all its content
        /// </summary>
        DeletionError CheckFolderAccess(string path, bool deleteHiddenFolder, int sessionId);

        /// <summary>
        /// checks wether the user can delete a single file
        /// </summary>
        DeletionError CheckFileAccess(string path, bool deleteHiddenFolder, int sessionId);

        /// <summary>
        /// is a path to be excluded from shredding
        /// </summary>
        bool IsExcludedFile(string path, bool deleteHiddenSystem);

        /// <summary>
        /// does path refer to one of the excluded folders
        /// </summary>
        Exclusion IsExcludedFolder(string path, bool deleteHiddenFolder);
    }
}
