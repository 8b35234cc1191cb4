/*
 * Decides which chosen paths may be shredded and expands allowed folders into the full list of
 * folders and files to wipe. Prepare splits the paths into folders and files and gives each an
 * access result. Expand takes the entries with no error, walks the folder trees, and gathers their
 * top-level files and total byte size. Access checks run in a fixed order: existence, path
 * validity, delete right for the session, then exclusion. Exclusion covers device and
 * reparse-point entries, system and program folders, and the system drive root, plus hidden items
 * unless allowed. A failed attribute read counts as excluded.
 */
namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.FileShredder
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Security.AccessControl;
    using DryIocAttributes;
    using Serilog;
    using Dalrotia.Functional;
    using Dalrotia.Spotlight.Common.Interface.Backends;
    using Dalrotia.Spotlight.Common.Utils;
    using Dalrotia.Spotlight.Common.Utils.Logging;
    using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;

    /// <inheritdoc cref="IShredderFilesAndAccess"/>
    [ExportEx(typeof(IShredderFilesAndAccess))]
    public class ShredderFileHandling : IShredderFilesAndAccess
    {
        private readonly IFileSystemBackend _fileSystemBackend;
        private readonly IFileUtilsBackend _fileUtilsBackend;
        private readonly IEnvironment _environment;
        private readonly ILogger _logger = LoggerFactory.GetLogger<ShredderFileHandling>(Component.Accomp);

        /// <summary>
        /// Entries with either flag are never shredded themselves. For folders this gives
        /// Exclusion.Self, so their subtree is still walked.
        /// </summary>
        private readonly FileAttributes[] _alwaysForbiddenTypes =
        {
            FileAttributes.Device,
            FileAttributes.ReparsePoint
        };

        /// <summary>
        /// These are resolved through _environment at check time and matched as case-insensitive
        /// path prefixes, so anything beneath them is excluded with its subtree.
        /// </summary>
        private readonly Environment.SpecialFolder[] _systemFolders =
        {
            Environment.SpecialFolder.System,
            Environment.SpecialFolder.SystemX86,
            Environment.SpecialFolder.Windows,
            Environment.SpecialFolder.CommonAdminTools
        };

        /// <summary>
        /// Built once per instance from the real process environment rather than _environment. It
        /// holds the running assembly's folder, the system directory, both Program Files folders on
        /// the system drive, and the company folder under common application data.
        /// </summary>
        private readonly List<string> _protectedFolders = new List<string>
        {
            Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
            Environment.SystemDirectory,
            Path.Combine(Path.GetPathRoot(Environment.SystemDirectory), "Program Files"),
            Path.Combine(Path.GetPathRoot(Environment.SystemDirectory), "Program Files (x86)"),
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ProductDefinitions.CompanyName)
        };

        public ShredderFileHandling(IFileSystemBackend fileSystem, IFileUtilsBackend fileUtils, IEnvironment environment)
        {
            _fileSystemBackend = fileSystem;
            _fileUtilsBackend = fileUtils;
            _environment = environment;
        }

        /// <inheritdoc cref="IShredderFilesAndAccess.Prepare" />
        public AccessInfos Prepare(List<string> paths, bool deleteHiddenFiles, int sessionId)
        {
            // Any path that is an existing directory is treated as a folder. Everything else,
            // including paths that do not exist, is checked as a file and so reports NotFound when
            // missing.
            var folders = paths
                          .Where(f => _fileSystemBackend.DirectoryExists(f))
                          .ToArray();
            return new AccessInfos
            {
                Folders = folders.Select(f => new AccessInfo { Path = f, Access = CheckFolderAccess(f, deleteHiddenFiles, sessionId) }).ToArray(),
                Files = paths
                        .Where(f => !folders.Contains(f))
                        .Select(f => new AccessInfo { Path = f, Access = CheckFileAccess(f, deleteHiddenFiles, sessionId) }).ToArray()
            };
        }

        /// <inheritdoc cref="IShredderFilesAndAccess.Expand" />
        public ExpandedPathsInfo Expand(AccessInfos items, bool deleteHiddenFiles, int sessionId)
        {
            // Only entries whose access check returned DeletionError.None are expanded; all others
            // are dropped from the result.
            var rootFolders = items.Folders
                                   .Where(f => f.Access == DeletionError.None)
                                   .Select(f => f.Path);
            // ExpandFolderTree yields each visible root together with its subfolders, so roots
            // appear twice and Union removes the duplicates.
            var folders = rootFolders
                          .SelectMany(r => ExpandFolderTree(r, deleteHiddenFiles, sessionId));
            // Descending order places every folder after everything beneath it, for example C:\a\b
            // before C:\a.
            var allFolders = rootFolders
                             .Union(folders)
                             .Distinct()
                             .OrderByDescending(f => f)
                             .ToArray();

            var rootFiles = items.Files
                                 .Where(f => f.Access == DeletionError.None)
                                 .Select(f => f.Path);

            // Only top-level files are read per folder, because allFolders already holds every
            // subfolder. A file reached both as a root and through a folder is kept once.
            var filesFromExpandedFolders = allFolders
                                           .SelectMany(f => EnumerateFiles(f, deleteHiddenFiles, sessionId));
            var allFiles = rootFiles
                           .Union(filesFromExpandedFolders)
                           .Distinct()
                           .ToArray();

            // Sums the reported size of every file to be shredded; folders add nothing.
            var size = allFiles
                       .Sum(f => _fileSystemBackend.GetFileSize(f));
            return new ExpandedPathsInfo
            {
                AccumulatedFileSize = size,
                Folders = allFolders,
                Files = allFiles
            };
        }

        /// <inheritdoc cref="IShredderFilesAndAccess.IsExcludedFile" />
        public bool IsExcludedFile(string path, bool deleteHiddenSystem)
        {
            try
            {
                // A negative attribute value is treated as a failed read, which is logged and
                // makes the file excluded. Zero is accepted and passes every flag test.
                var rawAttributes = _fileSystemBackend.GetFileAttributes(path);
                if (rawAttributes >= 0)
                {
                    var attributes = (FileAttributes)rawAttributes;
                    // A device or reparse-point file, or a hidden file when hidden deletion is
                    // off, is excluded outright. Otherwise the file is excluded only when its
                    // parent folder is excluded together with its subtree.
                    if (_alwaysForbiddenTypes.Any(type => attributes.HasFlag(type)) ||
                        IsHiddenFile(path, deleteHiddenSystem))
                    {
                        return true;
                    }

                    var parentFolder = _fileSystemBackend.GetParentFolder(path);
                    return IsExcludedFolder(parentFolder, deleteHiddenSystem) == Exclusion.SelfAndRecursive;
                }

                _logger.Warning("Cannot get file attributes of ${Path}", path);
            }
            catch (Exception ex)
            {
                _logger.Warning(ex, "Cannot check if it's allowed to delete file (${Path}): {Message}", path, ex.Message);
            }

            // Reached after a failed attribute read or any exception, so an unanswered check
            // always means excluded.
            return true;
        }

        /// <inheritdoc cref="IShredderFilesAndAccess.IsExcludedFolder" />
        public Exclusion IsExcludedFolder(string path, bool deleteHiddenFolder)
        {
            try
            {
                // Unlike for files, a zero attribute value here counts as a failed read and leads
                // to full exclusion.
                var rawAttributes = _fileSystemBackend.GetDirectoryAttributes(path);
                if (rawAttributes > 0)
                {
                    // Catches the system drive root itself: a rooted path of at most three
                    // characters, such as C:\, that starts with that root is excluded with
                    // everything below it.
                    if (Path.IsPathRooted(path) && path.Length < 4 &&
                        path.StartsWith(Path.GetPathRoot(Environment.SystemDirectory), StringComparison.OrdinalIgnoreCase))
                    {
                        return Exclusion.SelfAndRecursive;
                    }

                    var attributes = (FileAttributes)rawAttributes;

                    // Matching uses ToLower on both sides, so C:\WINDOWS\Temp is excluded through
                    // the Windows folder.
                    if (_systemFolders.Any(f => path.ToLower().StartsWith(_environment.GetFolderPath(f).ToLower())))
                    {
                        return Exclusion.SelfAndRecursive;
                    }

                    if (_protectedFolders.Any(f => path.ToLower().StartsWith(f.ToLower())))
                    {
                        return Exclusion.SelfAndRecursive;
                    }

                    // This check comes after the folder lists, so a reparse point inside a system
                    // folder still gets the stronger SelfAndRecursive result.
                    if (_alwaysForbiddenTypes.Any(type => attributes.HasFlag(type)))
                    {
                        return Exclusion.Self;
                    }

                    // IsHiddenFolder returns false when hidden deletion is on, so this rule only
                    // applies when it is off.
                    if (IsHiddenFolder(path, deleteHiddenFolder))
                    {
                        return Exclusion.SelfAndRecursive;
                    }

                    return Exclusion.None;
                }

                _logger.Warning("Cannot check if it's allowed to delete folder (${Path})", path);
            }
            catch (Exception ex)
            {
                _logger.Warning(ex, "Cannot check if it's allowed to delete folder (${Path}): {Message}", path, ex.Message);
            }

            // Any failure excludes the folder and everything beneath it.
            return Exclusion.SelfAndRecursive;
        }

        /// <inheritdoc cref="IShredderFilesAndAccess.CheckFolderAccess" />
        public DeletionError CheckFolderAccess(string path, bool deleteHiddenFolder, int sessionId)
        {
            try
            {
                // The checks stop at the first failure, so a missing folder reports NotFound
                // before any rights are queried. Any exception is reported as AccessCheck.
                if (!_fileSystemBackend.DirectoryExists(path))
                {
                    return DeletionError.NotFound;
                }

                if (!IsValidPath(path))
                {
                    return DeletionError.NotAllowedToDeleteFolder;
                }

                if (!_fileUtilsBackend.HasAccess(path, sessionId, FileSystemRights.Delete))
                {
                    return DeletionError.NotAllowedToDeleteFolder;
                }

                // Both Self and SelfAndRecursive block the folder itself here.
                if (IsExcludedFolder(path, deleteHiddenFolder) != Exclusion.None)
                {
                    return DeletionError.ExcludedFolder;
                }

                return DeletionError.None;
            }
            catch
            {
                return DeletionError.AccessCheck;
            }
        }

        /// <inheritdoc cref="IShredderFilesAndAccess.CheckFileAccess" />
        public DeletionError CheckFileAccess(string path, bool deleteHiddenFolder, int sessionId)
        {
            try
            {
                // Uses the same order as the folder check, but an exception becomes GeneralError.
                if (!_fileSystemBackend.FileExists(path))
                {
                    return DeletionError.NotFound;
                }

                if (!IsValidPath(path))
                {
                    return DeletionError.NotAllowedToDeleteFile;
                }

                if (!_fileUtilsBackend.HasAccess(path, sessionId, FileSystemRights.Delete))
                {
                    return DeletionError.NotAllowedToDeleteFile;
                }

                if (IsExcludedFile(path, deleteHiddenFolder))
                {
                    return DeletionError.ExcludedFile;
                }

                return DeletionError.None;
            }
            catch
            {
                return DeletionError.GeneralError;
            }
        }

        /// <inheritdoc cref="IShredderFilesAndAccess.EnumerateFiles" />
        public IEnumerable<string> EnumerateFiles(string path, bool deleteHiddenFolder, int sessionId)
        {
            // The iterator is lazy, so rights and exclusion are only checked when enumeration
            // starts. Folders lacking the read, attribute, permission or delete rights, or
            // excluded with their subtree, yield nothing. Self-excluded folders still yield their
            // files.
            if (_fileUtilsBackend.HasAccess(path, sessionId,
                    FileSystemRights.ReadData | FileSystemRights.ReadExtendedAttributes |
                    FileSystemRights.ReadAttributes | FileSystemRights.Delete |
                    FileSystemRights.ReadPermissions) &&
                IsExcludedFolder(path, deleteHiddenFolder) != Exclusion.SelfAndRecursive)
            {
                foreach (var tempFile in _fileSystemBackend.GetFiles(path, "*", SearchOption.TopDirectoryOnly))
                {
                    // Hidden files are skipped unless hidden deletion is on. A non-positive
                    // attribute value also makes a file count as hidden.
                    if (!IsHiddenFile(tempFile.FullName, deleteHiddenFolder))
                    {
                        yield return tempFile.FullName;
                    }
                }
            }
        }

        /// <inheritdoc cref="IShredderFilesAndAccess.ExpandFolderTree" />
        public IEnumerable<string> ExpandFolderTree(string path, bool deleteHiddenFolder, int sessionId)
        {
            // Walks the tree depth-first, yielding each folder before its subfolders. A hidden
            // folder is not yielded. Unless it is a device or reparse point, IsExcludedFolder also
            // returns SelfAndRecursive for it, so its subtree is skipped.
            if (!IsHiddenFolder(path, deleteHiddenFolder))
            {
                yield return path;
            }

            if (_fileUtilsBackend.HasAccess(path, sessionId,
                    FileSystemRights.ReadData | FileSystemRights.ReadExtendedAttributes | FileSystemRights.ReadAttributes |
                    FileSystemRights.Delete | FileSystemRights.ReadPermissions) &&
                IsExcludedFolder(path, deleteHiddenFolder) != Exclusion.SelfAndRecursive)
            {
                foreach (var tempDirectory in _fileSystemBackend.GetDirectories(path, "*"))
                {
                    foreach (var child in ExpandFolderTree(tempDirectory.FullName, deleteHiddenFolder, sessionId))
                    {
                        yield return child;
                    }
                }
            }
        }

        private bool IsHiddenFolder(string path, bool deleteHidden)
        {
            try
            {
                // With hidden deletion allowed, nothing counts as hidden. A missing folder, a
                // non-positive attribute value or an exception also gives false.
                if (deleteHidden)
                {
                    return false;
                }

                if (!_fileSystemBackend.DirectoryExists(path))
                {
                    return false;
                }

                var rawAttributes = _fileSystemBackend.GetDirectoryAttributes(path);
                if (rawAttributes > 0)
                {
                    var attributes = (FileAttributes)rawAttributes;
                    return attributes.HasFlag(FileAttributes.Hidden);
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        private bool IsHiddenFile(string path, bool deleteHidden)
        {
            try
            {
                if (deleteHidden)
                {
                    return false;
                }

                if (!_fileSystemBackend.FileExists(path))
                {
                    return false;
                }

                // Unlike IsHiddenFolder, a zero or negative attribute value makes the file count
                // as hidden here, while a missing file or an exception gives false.
                var rawAttributes = _fileSystemBackend.GetFileAttributes(path);
                if (rawAttributes > 0)
                {
                    var attributes = (FileAttributes)rawAttributes;
                    return attributes.HasFlag(FileAttributes.Hidden);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        private bool IsValidPath(string path)
        {
            // Paths rejected by FileSystemSecurityHelper.IsActualFileName are logged and reported
            // invalid; the access checks turn that into a not-allowed error.
            if (FileSystemSecurityHelper.IsActualFileName(path))
            {
                return true;
            }

            _logger.Warning("Ignoring invalid path ({Path})", path);
            return false;
        }
    }
}
