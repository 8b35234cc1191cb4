/*
 * Queues cookies for deletion and hands the whole batch to a separate worker process. Initialize
 * loads settings and stores the session and timeout. Each Resolve serializes one cookie into the
 * queue and marks it succeeded at once. Release writes the queue to a protected temporary file,
 * starts the worker on it and waits. A Succeeded status therefore means the cookie was queued, and
 * nothing is deleted until Release runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Junk;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Cookies.Backend
{
    [ExportEx(typeof(IWorkerBrowserCookiesResolver))]
    [TransientReuse]
    internal class WorkerBrowserCookiesResolver : ResolverBackendBase, IWorkerBrowserCookiesResolver
    {
        private readonly IFileSystemBackend _fileSystemBackend;
        private readonly IProcessStarter _processStarter;
        private readonly ICookieInfoSerializer _cookieInfoSerializer;
        private readonly IProtectedTextFileFactory _protectedTextFileFactory;
        private readonly ILogger _logger = LoggerFactory.GetLogger<WorkerBrowserCookiesResolver>();
        private readonly List<string> _itemsToResolve = new List<string>();
        private int _sessionId;
        private TimeSpan _timeout;

        public WorkerBrowserCookiesResolver(IRegistry registry,
                                            IFileSystemBackend fileSystemBackend,
                                            IProcessStarter processStarter,
                                            IProtectedTextFileFactory protectedTextFileFactory,
                                            ICookieInfoSerializer cookieInfoSerializer)
            : base(registry)
        {
            _fileSystemBackend = fileSystemBackend;
            _processStarter = processStarter;
            _protectedTextFileFactory = protectedTextFileFactory;
            _cookieInfoSerializer = cookieInfoSerializer;
        }

        public void Initialize(int sessionId, TimeSpan timeout)
        {
            LoadSettings();
            _sessionId = sessionId;
            _timeout = timeout;
            // Clearing drops anything queued but not released since an earlier Initialize.
            _itemsToResolve.Clear();
        }

        /// <summary>
        /// Returns false only when queuing throws, for example when the serializer rejects a cookie
        /// type it does not know.
        /// </summary>
        public bool Resolve(CookiesIssueStorageItemEntry item)
        {
            try
            {
                DeleteCookieItem(item);
                return true;
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "Resolve item error");
                return false;
            }
        }

        public void Release()
        {
            // Disposal runs in reverse order: the worker handle first, then the protected file,
            // then the temporary file. The temporary file is therefore disposed only after the
            // wait ends or the start fails.
            using (var file = new TemporaryFile(_fileSystemBackend, "resolve.tmp"))
            using (var protectedTextFile = _protectedTextFileFactory.Create(file.FileName))
            {
                protectedTextFile.WriteAllLines(_itemsToResolve, Encoding.Unicode);
                // The queue is cleared as soon as it is written, even if the worker then fails to
                // start, so those entries are not kept for another Release.
                _itemsToResolve.Clear();

                using (var workerProcess = CreateWorkerProcess(file.FileName))
                {
                    if (_processStarter.StartSigned(workerProcess) != ProcessStartResult.Success)
                    {
                        _logger.Error("Failed to start worker process");
                        return;
                    }

                    _logger.Verbose("Solving all items from {TemporaryFile}", file.FileName);
                    // On timeout only a warning is logged, and the worker is not stopped here.
                    if (!workerProcess.WaitForExit(_timeout))
                    {
                        _logger.Warning("Solving was cancelled due to timeout");
                    }
                    _logger.Verbose("Solving finished");
                }
            }
        }

        private void DeleteCookieItem(CookiesIssueStorageItemEntry item)
        {
            // When resolving is disabled, the cookie is not queued and its status records the
            // skip.
            if (!ResolveEnabled)
            {
                _logger.Verbose("Skipping cookie value {BrowserName} {Domain}", item.Cookie.BrowserName, item.Cookie.Domain);
                item.Resolved = ResolveStatus.SkippedResolveDisabled;
                return;
            }

            _itemsToResolve.Add(_cookieInfoSerializer.ToString(item.Cookie));
            item.Resolved = ResolveStatus.Succeeded;
        }

        private IProcess CreateWorkerProcess(string resolveFileName)
        {
            // The arguments take the form CookiesResolver "<temp file>" <session>, e.g.
            // CookiesResolver "<temp file>" 1 for session 1. The quotes keep a path with spaces as
            // one argument.
            return new ProcessWrapper(
                new Process
                {
                    StartInfo = new ProcessStartInfo
                    {
                        WorkingDirectory = Path.GetDirectoryName(ProductDefinitions.ServiceWorkerPath) ?? string.Empty,
                        FileName = ProductDefinitions.ServiceWorkerPath,
                        Arguments = string.Format("{0} \"{1}\" {2}", "CookiesResolver", resolveFileName, _sessionId),
                        UseShellExecute = false,
                        CreateNoWindow = true
                    }
                });
        }
    }
}
