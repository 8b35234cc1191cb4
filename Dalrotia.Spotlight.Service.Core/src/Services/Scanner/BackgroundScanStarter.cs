/*
 * Starts a background scan when a file whose name contains "start_background_scan" appears in the
 * application folder. Start creates a FileSystemWatcher on that folder and enables it for create
 * and rename events. Stop only detaches the handlers and leaves the watcher alive. Dispose
 * releases the watcher.
 */
using System;
using System.IO;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Core.Services.Scanner
{
    [ExportEx(typeof(IManagedService))]
    public class BackgroundScanStarter : IStartStoppable
    {
        private readonly IBackgroundScanner _backgroundScanner;
        private readonly ILogger _logger = LoggerFactory.GetLogger<BackgroundScanStarter>(Component.Scanner);
        private FileSystemWatcher _fileSystemWatcher;

        public BackgroundScanStarter(IBackgroundScanner scanner)
        {
            _backgroundScanner = scanner;
        }

        public void Start()
        {
            _fileSystemWatcher = new FileSystemWatcher();
            _fileSystemWatcher.Renamed += OnFileSystemWatcherEvent;
            _fileSystemWatcher.Created += OnFileSystemWatcherEvent;

            _fileSystemWatcher.Path = ProductDefinitions.AppPath;
            // With the FileName filter only file name changes raise events, and
            // IncludeSubdirectories = false limits them to the folder itself.
            _fileSystemWatcher.NotifyFilter = NotifyFilters.FileName;
            _fileSystemWatcher.IncludeSubdirectories = false;
            _fileSystemWatcher.EnableRaisingEvents = true;
        }

        public void Stop()
        {
            // Stop before Start finds a null watcher, hence the check.
            if (_fileSystemWatcher != null)
            {
                _fileSystemWatcher.Renamed -= OnFileSystemWatcherEvent;
                _fileSystemWatcher.Created -= OnFileSystemWatcherEvent;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _fileSystemWatcher?.Dispose();
            }
        }

        private void OnFileSystemWatcherEvent(object sender, FileSystemEventArgs args)
        {
            // The name is checked without its extension, and string.Contains is ordinal and
            // case-sensitive. So "start_background_scan.txt" and "x_start_background_scan_y.tmp"
            // trigger a scan, but "Start_Background_Scan.txt" does not. A null file name counts as
            // no match.
            if (Path.GetFileNameWithoutExtension(args.FullPath)?.Contains("start_background_scan") ?? false)
            {
                _logger.Information("Starting background scan (via test trigger; {FullPath} has been created)",
                    args.FullPath);
                
                // A rename whose new name matches triggers the scan just as a creation does.
                _backgroundScanner.StartScan();
            }
        }
    }
}
