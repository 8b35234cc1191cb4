/*
 * Shreds single files and folders after an access check, maps backend failures to DeletionError
 * results, and relays backend progress as one overall fraction. Init must be called first: it
 * resets the shredded byte count, sets the total size that progress is measured against, and
 * selects the deletion method in the backend. Trim runs a defrag trim per drive letter. Finish and
 * Cancel pass straight to the backend.
 */
namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.FileShredder
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using DryIocAttributes;
    using Serilog;
    using Dalrotia.Spotlight.Common.Utils.Logging;
    using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;
    using Dalrotia.Spotlight.Service.Plugin.PrivacyPal.FileShredder.Backend;

    /// <inheritdoc cref="IShredderImplementation"/>
    [ExportEx(typeof(IShredderImplementation))]
    public class ShredderImplementation : IShredderImplementation
    {
        public event EventHandler<FileShredderProgressEventArgs> OnProgress;

        private readonly IWinDefragBackend _winDefrag;
        private readonly IFileShredderBackend _fileShredderBackend;
        private readonly IShredderFilesAndAccess _filesAndAccess;
        private readonly ILogger _logger = LoggerFactory.GetLogger<ShredderImplementation>(Component.Accomp);
        /// <summary>
        /// Bytes of files fully shredded since the last Init; only the backend progress handler
        /// adds to it.
        /// </summary>
        private long _shreddedSize = 0;
        /// <summary>
        /// Set by Init; every progress fraction is divided by it.
        /// </summary>
        private long _totalFileSize = 0;

        /// <summary>
        /// We reserve 2% for the last step (WinDefrag)
        /// </summary>
        private readonly double _maxProgressForShredding = 0.98;

        public ShredderImplementation(IFileShredderBackend fileShredderBackend, IWinDefragBackend winDefrag, IShredderFilesAndAccess filesAndAccess)
        {
            _fileShredderBackend = fileShredderBackend;
            _winDefrag = winDefrag;
            _filesAndAccess = filesAndAccess;

            // relay progress events of underlying file shredder, but add the progress of already shredded files to avoid progress jumps.
            _fileShredderBackend.Progress += (s, e) =>
            {
                // Add up shredded file sizes and detect when we moved onto a new file, i.e.
                // we have 0 remaining size and we are at the last pass
                bool finishedFile = false;
                // A file counts as done when no bytes remain on its last zero-based pass, for
                // example pass 2 of 3. Its size is then added to the running total, and it
                // contributes no partial progress.
                if (e.RemainingSize == 0 && e.CurrentFilePass == e.TotalPassesPerFile - 1)
                {
                    _shreddedSize += e.CurrentFileSize;
                    finishedFile = true;
                }

                double currentFileProgress = 0;
                if (!finishedFile)
                {
                    long processedCurrentFileSize = e.CurrentFileSize - e.RemainingSize;
                    long fileSizeTimesCurrentPass = e.CurrentFileSize * e.CurrentFilePass;
                    // A zero-byte file, or zero passes, would divide by zero, so such a file
                    // counts as fully done.
                    if (e.CurrentFileSize * e.TotalPassesPerFile == 0)
                    {
                        currentFileProgress = 1;
                    }
                    else
                    {
                        // This is the fraction of all passes over the current file. For a 400-byte
                        // file with 3 passes, on pass 1 with 100 bytes remaining: (300 + 400) /
                        // 1200 ≈ 0.583.
                        currentFileProgress = ((double)processedCurrentFileSize + fileSizeTimesCurrentPass) / ((double)e.CurrentFileSize * e.TotalPassesPerFile);
                    }
                }

                OnProgress?.Invoke(this, new FileShredderProgressEventArgs
                {
                    Progress = (_shreddedSize / (double)_totalFileSize + (currentFileProgress * e.CurrentFileSize) / _totalFileSize) * _maxProgressForShredding,
                    CurrentFileName = e.CurrentFileName,
                    CurrentFilePass = e.CurrentFilePass,
                    TotalPassesPerFile = e.TotalPassesPerFile
                });
            };
        }

        /// <inheritdoc cref="IShredderImplementation.ShredFolder" />
        public ShreddingResultEntry ShredFolder(string path, bool deleteHidden, int sessionId)
        {
            var result = DeletionError.None;
            try
            {
                // The backend is only called when the access check reports no error; otherwise the
                // check's own error is returned.
                result = _filesAndAccess.CheckFolderAccess(path, deleteHidden, sessionId);
                if (result == DeletionError.None)
                {
                    _fileShredderBackend.ShredDirectory(path);
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                _logger.Information(ex, "Error shredding: {Path}", path);
                // Access and I/O failures both map to NotAllowedToDeleteFolder.
                result = DeletionError.NotAllowedToDeleteFolder;
            }
            catch (IOException ex)
            {
                _logger.Information(ex, "Error shredding: {Path}", path);
                result = DeletionError.NotAllowedToDeleteFolder;
            }
            catch (Exception ex)
            {
                _logger.Information(ex, "Error shredding: {Path}", path);
                // Other exceptions may carry a DeletionError name as their message. That value is
                // returned if it parses; otherwise the result is AccessCheck.
                if (!Enum.TryParse(ex.Message, out result))
                {
                    result = DeletionError.AccessCheck;
                }
            }

            return new ShreddingResultEntry
            {
                Path = path,
                Result = result
            };
        }

        /// <inheritdoc cref="IShredderImplementation.ShredFile" />
        public ShreddingResultEntry ShredFile(string path, bool deleteHidden, int sessionId)
        {
            var result = DeletionError.None;
            try
            {
                // Same flow as ShredFolder, but failures map to file errors and unparsed
                // exceptions fall back to GeneralError.
                result = _filesAndAccess.CheckFileAccess(path, deleteHidden, sessionId);
                if (result == DeletionError.None)
                {
                    _fileShredderBackend.ShredFile(path);
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                _logger.Information(ex, "Error shredding: {Path}", path);
                result = DeletionError.NotAllowedToDeleteFile;
            }
            catch (IOException ex)
            {
                _logger.Information(ex, "Error shredding: {Path}", path);
                result = DeletionError.NotAllowedToDeleteFile;
            }
            catch (Exception ex)
            {
                _logger.Information(ex, "Error shredding: {Path}", path);

                if (!Enum.TryParse(ex.Message, out result))
                {
                    result = DeletionError.GeneralError;
                }
            }

            return new ShreddingResultEntry
            {
                Path = path,
                Result = result
            };
        }

        /// <inheritdoc cref="IShredderImplementation.Trim"/>
        public void Trim(IEnumerable<char> trimDrives)
        {
            // Each drive is trimmed separately, so one failure is logged and the remaining drives
            // are still trimmed.
            foreach (var driveLetter in trimDrives)
            {
                try
                {
                    _winDefrag.RunWinDefragTrim(driveLetter);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "WinDefrag failed to trim SSD");
                }
            }
        }

        /// <inheritdoc cref="IShredderImplementation.Finish"/>
        public void Finish()
        {
            _fileShredderBackend.Finish();
        }

        /// <inheritdoc cref="IShredderImplementation.Cancel"/>
        public void Cancel()
        {
            _fileShredderBackend.Cancel();
        }

        /// <inheritdoc cref="IShredderImplementation.Init"/>
        public void Init(ShredderMethod method, long accumulatedSize)
        {
            // Resets per-run state so bytes counted in an earlier run do not inflate this run's
            // progress.
            _shreddedSize = 0;
            _totalFileSize = accumulatedSize;


            _fileShredderBackend.InitDeletionMethod(method);
        }
    }
}
