/*
 * Serves as the entry point to the NCP storage folder. It is exported to DryIoc as INcpStorage,
 * hands out storage objects that are built on first use and share its IDataBase and parser, and
 * runs file maintenance over IDataBase.DbPath. The size, orphan-cleanup and delete-all operations
 * all walk the folder through RecurseFolder, passing local functions that act on each file and can
 * decide whether to enter each folder. Orphan cleanup first lists the top-level files, then lets
 * the resource, evaluator and bridge stores mark the names they reference, and deletes what is
 * left. Each Async variant runs its synchronous method on the thread pool.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Dalrotia.Oxygen.Common;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Oxygen.Ncp.Db
{
    /// <summary>
    /// Thrown by ResourceStorage when a stored resource file cannot be turned into a payload.
    /// </summary>
    public class NcpDbException : Exception
    {
        public NcpDbException(string reason) : base(reason)
        {
        }
    }

    [ExportEx(typeof(INcpStorage))]
    public class NcpStorage : INcpStorage
    {
        /// <summary>
        /// The LiteDB data file and its log file in DbPath; orphan cleanup never lists these two
        /// names, so it never deletes them.
        /// </summary>
        private static readonly string DbFileName = "ncpdb.db";
        private static readonly string DbLogFileName = "ncpdb-log.db";

        private readonly IDataBase _db;
        private readonly IOxygenConfiguration _config;
        private readonly INcpPackageParser _packageParser;

        public NcpStorage(IOxygenConfiguration oxygenConfiguration, IDataBase dataBase, INcpPackageParser packageParser)
        {
            _db = dataBase;
            _config = oxygenConfiguration;
            _packageParser = packageParser;
        }


        private IBridgeStorage _bridgeStorage;
        /// <summary>
        /// Built on first access and then reused, so every caller shares one instance and that
        /// instance's lock.
        /// </summary>
        public IBridgeStorage BridgeStorage
        {
            get
            {
                if (_bridgeStorage == null)
                {
                    _bridgeStorage = new BridgeStorage(_config, _db, _packageParser);
                }

                return _bridgeStorage;
            }
        }

        private IEvaluatorStorage _evaluatorStorage;
        public IEvaluatorStorage EvaluatorStorage
        {
            get
            {
                if (_evaluatorStorage == null)
                {
                    _evaluatorStorage = new EvaluatorStorage(_config, _db, _packageParser);
                }

                return _evaluatorStorage;
            }
        }

        private IResourceStorage _resourceStorage;
        public IResourceStorage ResourceStorage
        {
            get
            {
                if (_resourceStorage == null)
                {
                    _resourceStorage = new ResourceStorage(_config, _db, _packageParser);
                }

                return _resourceStorage;
            }
        }

        private IMessageStore _messageStore;
        public IMessageStore MessageStore
        {
            get
            {
                if (_messageStore == null)
                {
                    _messageStore = new MessageStore(_config, _db);
                }

                return _messageStore;
            }
        }

        private IMCRecord _mcRecord;
        public IMCRecord MCRecord
        {
            get
            {
                if (_mcRecord == null)
                {
                    _mcRecord = new MCRecord(_config, _db);
                }

                return _mcRecord;
            }
        }

        private ISchedulerRecord _schedulerRecord;
        /// <summary>
        /// Builds from the MCRecord property, not the field, so reading this also creates MCRecord
        /// if it does not exist yet.
        /// </summary>
        public ISchedulerRecord SchedulerRecord
        {
            get
            {
                if (_schedulerRecord == null)
                {
                    _schedulerRecord = new SchedulerRecord(MCRecord, _config);
                }

                return _schedulerRecord;
            }
        }

        private ITelemetryRecord _telemetryRecord;
        public ITelemetryRecord TelemetryRecord
        {
            get
            {
                if (_telemetryRecord == null)
                {
                    _telemetryRecord = new TelemetryRecord(_config, _db);
                }
                return _telemetryRecord;
            }
        }

        public Task<long> CalculateUtilizationAsync()
        {
            return Task.Run(CalculateUtilization);
        }

        /// <summary>
        /// Adds up the sizes of every file under DbPath, including subfolders; for example, a
        /// 4096-byte database file plus one 1000-byte resource file gives 5096. Paths that fail are
        /// logged and skipped inside ProcessPath, so they add nothing, and any other exception
        /// makes the method return 0.
        /// </summary>
        public long CalculateUtilization()
        {
            try
            {
                long size = 0;
                // A local function so the running total can be captured and updated from inside
                // RecurseFolder.
                void FileAction(string path) => size += GetFileSize(path);

                string folder = _db.DbPath;

                RecurseFolder(FileAction, null, folder);
                _config.Logger.Debug("Final size {Path} = {Sze} bytes", folder, size);
                return size;
            }
            catch (Exception ex)
            {
                _config.Logger.Error(ex, "Failed to calculate storage");
            }

            return 0;
        }

        public Task CleanupOrphanedFilesAsync()
        {
            return Task.Run(CleanupOrphanedFiles);
        }

        public void CleanupOrphanedFiles()
        {
            try
            {
                if (string.IsNullOrEmpty(_db.DbPath))
                {
                    _config.Logger.Warning("storagePath empty in CleanupOrphanedFiles");
                    return;
                }

                // Maps each file name to "in use", ignoring case; every entry starts false and the
                // storage classes set the names they reference to true.
                Dictionary<string, bool> storageFiles = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

                void FileAction(string path)
                {
                    string fileName = Path.GetFileName(path);
                    if (fileName == DbFileName || fileName == DbLogFileName)
                    {
                        _config.Logger.Verbose("Ignoring LiteDB file {File}", fileName);
                        return;
                    }
                    storageFiles[fileName] = false;
                }

                bool IsTopLevel = true;
                // RecurseFolder visits the start folder first, which this lets through; every
                // folder visited after it is a subfolder, so it is deleted with its contents and
                // not entered. As a result only top-level files are ever listed.
                bool FolderAction(string path)
                {
                    if (!IsTopLevel)
                    {
                        _config.Logger.Warning("Superfluous folder found, nuking {Folder}", path);
                        Directory.Delete(path, true);
                        return false;
                    }

                    IsTopLevel = false;
                    return true;
                }

                RecurseFolder(FileAction, FolderAction, _db.DbPath);

                if (storageFiles.Count == 0)
                {
                    _config.Logger.Debug("No files to remove");
                    return;
                }

                // All three stores mark the names before any file is deleted;
                // ResourceStorage.MarkInUseFiles rethrows on error, which the catch below turns
                // into a cleanup that deletes nothing.
                ResourceStorage.MarkInUseFiles(storageFiles);

                EvaluatorStorage.MarkInUseFiles(storageFiles);

                BridgeStorage.MarkInUseFiles(storageFiles);

                foreach (KeyValuePair<string, bool> pair in storageFiles)
                {
                    // MarkInUseFiles can also add names that are referenced but not on disk; those
                    // are set to true, so they are skipped here and never passed to File.Delete.
                    if (pair.Value)
                    {
                        _config.Logger.Verbose("CleanupOrphanedFiles: File {File} is in use", pair.Key);
                        continue;
                    }

                    _config.Logger.Information("Deleting file {File} as no one is using it", pair.Key);

                    File.Delete(Path.Combine(_db.DbPath, pair.Key));
                }
            }
            catch (Exception ex)
            {
                _config.Logger.Error(ex, "Exception in cleanup orphaned files");
            }


        }

        public Task CleanupAllFilesAsync()
        {
            return Task.Run(CleanupAllFiles);
        }

        public void CleanupAllFiles()
        {
            if (string.IsNullOrEmpty(_db.DbPath))
            {
                _config.Logger.Warning("CleanupAllFiles: dbpath null");
                return;
            }

            // DB needs to be closed for files to be removed successfully
            _db.Close();

            try
            {
                // Deletes every file, and the folder action always returns true so every subfolder
                // is entered; folders themselves stay in place. A file that fails to delete is
                // logged in ProcessPath, and the walk goes on.
                RecurseFolder(s => File.Delete(s), s => true, _db.DbPath);
                _config.Logger.Information("CleanupAllFiles: Deleted Entire DB Path : {Path}", _db.DbPath);
            }
            catch (Exception ex)
            {
                _config.Logger.Error(ex, "Failed to delete {Path}", _db.DbPath);
            }
        }

        /// <summary>
        /// Sets the entry for each storage record's LocalFileName to true, adding the key if it is
        /// missing; a null list or a null dictionary leaves the dictionary unchanged.
        /// </summary>
        public static void MarkInUseFiles(IEnumerable<IFileStorage> files, Dictionary<string, bool> fileUsage)
        {
            if (files == null || fileUsage == null)
            {
                return;
            }

            foreach (IFileStorage fileStorage in files)
            {
                fileUsage[fileStorage.LocalFileName] = true;
            }
        }

        /// <summary>
        /// Walks depth-first with an explicit stack rather than recursion, so deep folder trees do
        /// not grow the call stack. Subfolders are pushed while their parent is handled and popped
        /// only after that parent's files are done.
        /// </summary>
        private void RecurseFolder(Action<string> fileAction, Func<string, bool> folderAction, string startPath)
        {
            var paths = new Stack<string>();
            paths.Push(startPath);
            while (paths.Count > 0)
            {
                var path = paths.Pop();
                ProcessPath(fileAction, folderAction, paths, path);
            }
        }

        private void ProcessPath(Action<string> fileAction, Func<string, bool> folderAction, Stack<string> paths, string path)
        {
            try
            {
                // File.GetAttributes works for both files and folders, which is how a path popped
                // from the stack is told apart; if it throws, for example because the path has
                // vanished, only that path is skipped.
                var attr = File.GetAttributes(path);
                if (attr.HasFlag(FileAttributes.Directory))
                {
                    bool proceed = true;
                    if (folderAction != null)
                    {
                        proceed = folderAction(path);
                    }

                    if (proceed)
                    {
                        // When a folder action returns false, the folder is not enumerated, so
                        // nothing inside it reaches fileAction or the stack.
                        EnumDirectory(fileAction, paths, path);
                    }
                }
                else
                {
                    fileAction?.Invoke(path);
                }

            }
            catch (Exception ex)
            {
                _config.Logger.Error(ex, "Failed to calculate path size for {Path}", path);
            }
        }

        private void EnumDirectory(Action<string> fileAction, Stack<string> paths, string path)
        {
            // Guards against a folder deleted after it was pushed, for example by the
            // orphan-cleanup folder action.
            if (!Directory.Exists(path))
            {
                return;
            }

            foreach (var dir in Directory.GetDirectories(path))
            {
                _config.Logger.Verbose("NcpStorage::EnumDirectory: Found Directory {Dir}", dir);
                paths.Push(dir);
            }

            foreach (var file in Directory.GetFiles(path))
            {
                fileAction?.Invoke(file);
            }
        }

        private long GetFileSize(string file)
        {
            // A file removed between listing and measuring counts as 0 bytes instead of throwing.
            if (!File.Exists(file))
            {
                return 0;
            }

            var fi = new FileInfo(file);
            return fi.Length;
        }
    }
}
