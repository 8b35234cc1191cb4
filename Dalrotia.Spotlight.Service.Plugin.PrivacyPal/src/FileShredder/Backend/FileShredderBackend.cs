/*
 * Overwrites a file's content in place, then truncates it, renames it five times to random names
 * in the same folder and deletes it; directories are only renamed and deleted. For each file, the
 * deletion method is the SSD one when the drive letter is reported as SSD, and the selected one
 * otherwise. InitDeletionMethod must run before any shredding, since it creates both methods and
 * wires their progress into the Progress event; Finish detaches them. Shared fields carry per-item
 * state: _currentItem labels progress events, _cancel is polled after each overwrite, and
 * _replacementName keeps the latest random name for RenameNameToOriginal.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Threading;
using DryIocAttributes;
using Serilog;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.PrivacyPal.FileShredder.DeletionMethods;
using Dalrotia.Spotlight.Service.Plugin.PrivacyPal.FileShredder.PseudoRandomGenerators;
using Dalrotia.Spotlight.Common.Utils.Disk;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;

namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.FileShredder.Backend
{
    [ExportEx(typeof(IFileShredderBackend))]
    public class FileShredderBackend : IFileShredderBackend
    {
        /// <summary>
        /// Delete attempts per file in DeleteFile. With a 100 ms pause after each sharing violation
        /// except the last, a locked file is retried for about 4.9 seconds (49 pauses) before
        /// giving up.
        /// </summary>
        private const int FileNameEraseTries = 50;

        private readonly IDiskInfoBackend _diskInfo;
        private readonly ILogger _logger = LoggerFactory.GetLogger<FileShredderBackend>(Component.Service);

        /// <summary>
        /// Set by Cancel and read only after an overwrite call returns, so it stops the current
        /// item before truncation and renaming; InitDeletionMethod and Finish clear it.
        /// </summary>
        private bool _cancel;

        /// <summary>
        /// Path reported in progress events. It is set before any renaming, so events carry the
        /// caller's original path rather than the random names.
        /// </summary>
        private string _currentItem;
        private DeletionMethod _hddDeletionMethod;

        /// <summary>
        /// Newest random name of the item being renamed, or null until the first move succeeds;
        /// RenameNameToOriginal moves this path back.
        /// </summary>
        private string _replacementName;
        private ShredderMethod _shredderMethod;
        /// <summary>
        /// Always built from ShredderMethod.Ssd, whatever method InitDeletionMethod was given.
        /// </summary>
        private DeletionMethod _ssdDeletionMethod;

        public FileShredderBackend(IDiskInfoBackend diskInfo)
        {
            _diskInfo = diskInfo;
        }

        public void InitDeletionMethod(ShredderMethod shredderMethod)
        {
            // DeleteFileSystemObject and DoDMethod7P take their generator from
            // PseudoRandomGenManager.Instance.GetSelectedRndmGen, so registration happens here,
            // before any overwrite.
            PseudoRandomGenManager.Instance.RegisterPseudoRndmGenerators(new RandomCryptoNumberGen(), true);
            _shredderMethod = shredderMethod;
            _hddDeletionMethod = DeletionMethodFactory.GetSelectedDeletionMethod(_shredderMethod);
            // Both methods are reset and subscribed to the same handler, so progress from either
            // reaches Progress labelled with _currentItem.
            _hddDeletionMethod.Reset();
            _hddDeletionMethod.Progress += DeletionMethodOnProgress;

            _ssdDeletionMethod = DeletionMethodFactory.GetSelectedDeletionMethod(ShredderMethod.Ssd);
            _ssdDeletionMethod.Reset();
            _ssdDeletionMethod.Progress += DeletionMethodOnProgress;
            _cancel = false;
        }

        public void Cancel()
        {
            _cancel = true;
            return;
        }

        /// <summary>
        /// Undoes InitDeletionMethod and expects both methods to exist, so it must follow an
        /// InitDeletionMethod call; shredding after it needs a fresh InitDeletionMethod.
        /// </summary>
        public void Finish()
        {
            _ssdDeletionMethod.Progress -= DeletionMethodOnProgress;
            _ssdDeletionMethod = null;
            _hddDeletionMethod.Progress -= DeletionMethodOnProgress;
            _hddDeletionMethod = null;
            _cancel = false;
            _replacementName = null;
        }

        /// <summary>
        /// Moves the item from _replacementName back to originalFileName after a failed shred. It
        /// does nothing when the original path already exists or no random name was recorded. A
        /// file flag with no such file falls through to the directory check, and any exception is
        /// logged rather than thrown.
        /// </summary>
        public void RenameNameToOriginal(string originalFileName, bool isFile)
        {
            try
            {
                if (File.Exists(originalFileName) || Directory.Exists(originalFileName))
                {
                    return;
                }

                if (_replacementName == null)
                {
                    return;
                }

                if (isFile && File.Exists(_replacementName))
                {
                    File.Move(_replacementName, originalFileName);
                }
                else if (Directory.Exists(_replacementName))
                {
                    Directory.Move(_replacementName, originalFileName);
                }
                else
                {
                    _logger.Error("Cannot rename file or directory back to original name.");
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "{Message}", ex.Message);
            }
        }

        public event FileShredderBackendProgressEventHandler Progress;

        /// <summary>
        /// Directories get no overwrite. The directory is renamed five times, then removed with the
        /// non-recursive Directory.Delete, which throws if it still holds entries, so its contents
        /// must be shredded first.
        /// </summary>
        public void ShredDirectory(string path)
        {
            _currentItem = path;

            // rename the directory to a random name
            RenameFileOrDirectory(path, false, out var replacedPath);

            Directory.Delete(replacedPath);
        }

        public void ShredFile(string path)
        {
            _currentItem = path;

            // marked as normal, to be sure we could open it.
            if (_shredderMethod != ShredderMethod.None)
            {
                File.SetAttributes(path, FileAttributes.Normal);
            }

            var si = new StreamInfo(path);

            // The drive is checked per file, so items in one run can use different methods.
            DeleteFileSystemObject(si, PathIsOnSsd(path) ? _ssdDeletionMethod : _hddDeletionMethod);

            if (_cancel)
            {
                // Cancellation surfaces as TaskCanceledException after the overwrite and before
                // renaming, so the file keeps its original name.
                throw new TaskCanceledException("File");
            }

            // in 'None' mode the file is neither renamed nor deleted
            if (_shredderMethod == ShredderMethod.None)
            {
                return;
            }

            // rename the item to a random name
            RenameFileOrDirectory(path, true, out var replacedPath);

            // replacedPath is the fifth random name; RenameFileOrDirectory throws before this line
            // if any move fails.
            DeleteFile(new FileInfo(replacedPath));
        }

        /// <summary>
        /// Handler for both deletion methods' Progress. It forwards the pass counters and sizes
        /// unchanged, adding _currentItem as the file name.
        /// </summary>
        private void DeletionMethodOnProgress(long filesize, int totalPasses, int currentPass, long remainingdata)
        {
            Progress?.Invoke(this,
                new FileShredderBackendProgressEventArgs
                {
                    CurrentFileName = _currentItem,
                    CurrentFilePass = currentPass,
                    TotalPassesPerFile = totalPasses,
                    CurrentFileSize = filesize,
                    RemainingSize = remainingdata
                });
        }

        /// <summary>
        /// Deletes with up to FileNameEraseTries attempts. Win32 error 5 (access denied) throws
        /// UnauthorizedAccessException at once, error 32 (sharing violation) waits 100 ms and
        /// retries, and any other code rethrows the IOException.
        /// </summary>
        private void DeleteFile(FileInfo fileInfo)
        {
            fileInfo.Attributes = FileAttributes.NotContentIndexed; // Makes any contents of the file unavailable

            for (var i = 0; i < FileNameEraseTries; i++)
            {
                try
                {
                    File.SetAttributes(fileInfo.FullName, FileAttributes.Normal);
                    fileInfo.Delete();
                }
                catch (IOException e)
                {
                    var error = Marshal.GetLastWin32Error();

                    switch (error)
                    {
                        case 5:
                            throw new UnauthorizedAccessException("No Deletion completed because of unauthorized access. " + fileInfo.FullName + e);
                        case 32:
                            // i reaches 49 only on the fiftieth and last attempt.
                            if (i >= 49)
                            {
                                throw new IOException("File is currently in use and cannot be removed." + fileInfo.FullName + e);
                            }

                            Thread.Sleep(100);
                            continue;
                        default:
                            throw;
                    }
                }
                // Reached only when Delete did not throw, ending the retries.
                break;
            }
        }

        /// <summary>
        /// Has the method write its passes over the opened stream, then truncates it to zero. It
        /// returns early when _cancel is set or the method is None, leaving the overwritten content
        /// at full length.
        /// </summary>
        private void DeleteFileSystemObject(StreamInfo info, DeletionMethod method)
        {
            var fileInfo = new FileInfo(info.FullName);
            // Length is read before opening; SetLength(size) then keeps the stream at that size
            // for the passes.
            var size = fileInfo.Length;

            using (var file = info.Open())
            {
                file.SetLength(size);
                method.OverwriteWithPasses(file, long.MaxValue, PseudoRandomGenManager.Instance.GetSelectedRndmGen());
                if (_cancel)
                {
                    return;
                }

                // in None mode the content is only overwritten
                if (method.ShredderMethod == ShredderMethod.None)
                {
                    return;
                }

                file.Seek(0, SeekOrigin.Begin);
                file.SetLength(0);
            }
        }

        /// <summary>
        /// Takes the first character of the path root as the drive letter: C:\Data\a.txt gives the
        /// root C:\ and so 'C'. The path must be rooted, since a relative path has an empty root
        /// and indexing it throws.
        /// </summary>
        private bool PathIsOnSsd(string path)
        {
            var drive = Path.GetPathRoot(path);
            return _diskInfo.IsSsd(drive[0]);
        }

        /// <summary>
        ///     Renames a file or a directory to a random name. for file-mode: the file stays in its
        ///     directory. for directory mode: the directory stays in its parent directory
        /// </summary>
        private void RenameFileOrDirectory(string path, bool isAFile, out string finalName)
        {
            // Cleared first, so if the first move fails RenameNameToOriginal has nothing to
            // restore. After a later failure it holds the last name that succeeded.
            _replacementName = null;
            finalName = path;
            try
            {
                // A root directory has no parent, so Parent is null here; the resulting exception
                // is caught below and reported as RenameFolderFailed.
                var parent = isAFile ?
                    new FileInfo(path).Directory.FullName :
                    new DirectoryInfo(path).Parent.FullName;

                // rename it 5 times in a row
                for (var i = 0; i < 5; i++)
                {
                    // Each move starts from the previous random name and stays in the same parent
                    // folder.
                    finalName = RenameItem(isAFile, finalName, parent);
                }
            }
            catch (UnauthorizedAccessException e)
            {
                _logger.Error(e, "Rename failed");
                // Callers receive a plain Exception whose message is a DeletionError name. Access
                // errors map to the AccessError values, and everything else maps to
                // RenameFileFailed or RenameFolderFailed.
                throw new Exception((isAFile ? DeletionError.RenameFileFailedAccessError : DeletionError.RenameFolderFailedAccessError).ToString());
            }
            catch (IOException e)
            {
                _logger.Error(e, "Rename failed");
                throw new Exception((isAFile ? DeletionError.RenameFileFailed : DeletionError.RenameFolderFailed).ToString());
            }
            catch (Exception e)
            {
                _logger.Error(e, "Rename failed");
                throw new Exception((isAFile ? DeletionError.RenameFileFailed : DeletionError.RenameFolderFailed).ToString());
            }
        }

        private string RenameItem(bool isAFile, string finalName, string parent)
        {
            // GetRandomFileName returns a random 12-character name in 8.3 form, joined to the
            // parent with a backslash.
            var newName = Path.GetRandomFileName();
            var replacedPath = parent + "\\" + newName;
            try
            {
                if (isAFile)
                {
                    File.Move(finalName, replacedPath);
                }
                else
                {
                    new DirectoryInfo(finalName).MoveTo(replacedPath);
                }
            }
            // catch PathTooLongException
            catch (PathTooLongException)
            {
                // Shortens the target and retries once; a second failure propagates to
                // RenameFileOrDirectory. Example: a finalName of 250 characters and a replacedPath
                // of 262 cut replacedPath to its first 249 characters.
                replacedPath = replacedPath.Substring(0, Math.Min(finalName.Length - 1, replacedPath.Length - 1));

                if (isAFile)
                {
                    File.Move(finalName, replacedPath);
                }
                else
                {
                    new DirectoryInfo(finalName).MoveTo(replacedPath);
                }
            }

            finalName = replacedPath;
            // Recorded after each successful move, so RenameNameToOriginal can find the item if a
            // later move fails.
            _replacementName = finalName;
            return finalName;
        }
    }

    /// <summary>
    /// Payload of Progress, filled by DeletionMethodOnProgress from a deletion method's callback.
    /// </summary>
    public class FileShredderBackendProgressEventArgs : EventArgs
    {
        public string CurrentFileName { get; set; }
        public int CurrentFilePass { get; set; }
        public int TotalPassesPerFile { get; set; }
        public long CurrentFileSize { get; set; }
        public long RemainingSize { get; set; }
    }
}
