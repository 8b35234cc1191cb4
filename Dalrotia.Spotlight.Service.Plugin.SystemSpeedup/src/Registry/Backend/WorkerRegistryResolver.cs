/*
 * Collects registry entries to delete and hands them in one batch to a separate signed worker
 * process. Initialize reads the settings, stores the wait timeout and clears the batch. Each
 * Resolve call appends the entry's JSON to the batch and marks the entry Succeeded. Release writes
 * the batch line by line to a protected temporary file, starts the worker with that file's path
 * and waits for it to exit. Entries are therefore marked Succeeded before the worker runs, and the
 * worker's result is not written back to them. Calls must follow the order Initialize, Resolve,
 * Release.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Junk;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Registry.Backend
{
    [ExportEx(typeof(IWorkerRegistryResolver), IfAlreadyExported.AppendNotKeyed)]
    [TransientReuse]
    internal class WorkerRegistryResolver : ResolverBackendBase, IWorkerRegistryResolver
    {
        private readonly IFileSystemBackend _fileSystemBackend;
        private readonly IProcessStarter _processStarter;
        private readonly IProtectedTextFileFactory _protectedTextFileFactory;
        private readonly ILogger _logger = LoggerFactory.GetLogger<WorkerRegistryResolver>(Component.Default);
        /// <summary>
        /// One JSON line per entry, produced by RegistryIssueStorageItemEntry.ToString; filled by
        /// Resolve and emptied by Initialize and Release.
        /// </summary>
        private readonly List<string> _itemsToResolve = new List<string>();
        /// <summary>
        /// Set by Initialize; Release uses it as the limit for waiting on the worker process.
        /// </summary>
        private TimeSpan _timeout;

        public WorkerRegistryResolver(IFileSystemBackend fileSystemBackend, IProcessStarter processStarter, IProtectedTextFileFactory protectedTextFileFactory, IRegistry registry)
            : base(registry)
        {
            _fileSystemBackend = fileSystemBackend;
            _processStarter = processStarter;
            _protectedTextFileFactory = protectedTextFileFactory;
        }

        public void Initialize(TimeSpan timeout)
        {
            LoadSettings();

            _timeout = timeout;
            _itemsToResolve.Clear();
        }

        public bool Resolve(RegistryIssueStorageItemEntry item)
        {
            try
            {
                // No registry change happens here: the entry is only queued, and deletion is left
                // to the worker started in Release.
                DeleteRegistryItem(item);

                return true;
            }
            catch (Exception e)
            {
                _logger.Error(e, "Resolve item error");
                
                return false;
            }
        }

        public void Release()
        {
            // The nested usings dispose the worker process, the protected file and the temporary
            // file in that order when the block exits, including through the early return below.
            using (var temporaryFile = new TemporaryFile(_fileSystemBackend, "resolve.tmp"))
            {
                using (var protectedTextFile = _protectedTextFileFactory.Create(temporaryFile.FileName))
                {
                    // Each queued JSON entry becomes one UTF-16 line in the file whose path is
                    // passed to the worker.
                    protectedTextFile.WriteAllLines(_itemsToResolve, Encoding.Unicode);
                    // The batch is cleared before the worker starts, so calling Release again
                    // sends nothing from this batch.
                    _itemsToResolve.Clear();

                    using (var workerProcess = CreateWorkerProcess(temporaryFile.FileName))
                    {
                        // Any result other than Signed counts as a failed start and ends Release
                        // without waiting.
                        if (_processStarter.StartSigned(workerProcess) != ProcessStartResult.Signed)
                        {
                            _logger.Error("Failed to start worker process");
                            return;
                        }

                        _logger.Verbose("Solving all items from {TemporaryFile}", temporaryFile.FileName);

                        // On timeout the wait ends with a warning, and nothing in this method
                        // stops the worker.
                        if (!workerProcess.WaitForExit(_timeout))
                        {
                            _logger.Warning("Solving was cancelled due to timeout");
                        }

                        _logger.Verbose("Solving finished");
                    }
                }
            }
        }

        private void DeleteRegistryItem(RegistryIssueStorageItemEntry item)
        {
            if (!ResolveEnabled)
            {
                _logger.Verbose("Skipping registry value {Key} {Item}", item.Key, item.Item);
                item.Resolved = ResolveStatus.SkippedResolveDisabled;

                return;
            }
            
            // The entry is serialized before the next line changes its status, so the queued line
            // carries the earlier Resolved value.
            _itemsToResolve.Add(item.ToString());
            item.Resolved = ResolveStatus.Succeeded;
        }
        
        private static IProcess CreateWorkerProcess(string resolveFileName)
        {
            // The worker is started without a window or shell, in its own directory, with the mode
            // name RegistryResolver and the quoted file path as its arguments. The quotes keep a
            // path containing spaces as one argument. WorkingDirectory falls back to empty when
            // GetDirectoryName returns null.
            return new ProcessWrapper(new Process
            {
                StartInfo =
                {
                    WorkingDirectory = System.IO.Path.GetDirectoryName(ProductDefinitions.ServiceWorkerPath) ?? string.Empty,
                    FileName = ProductDefinitions.ServiceWorkerPath,
                    Arguments = $"RegistryResolver \"{resolveFileName}\"",
                    UseShellExecute = false,
                    CreateNoWindow = true
                }
            });
        }
    }
}
