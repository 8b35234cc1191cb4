/*
 * Scans local NTFS drives for junk files and folders described by rules from a definition file,
 * and reports each hit as a FileResultItem. ScanForItems picks the drives from settings and sets
 * up two smooth-progress steps per drive. For each drive it loads an in-memory file system,
 * reloads the rules, walks the folder tree and then looks up files by the extension rules gathered
 * while loading. Folders matched by a rule are recorded so the extension pass does not report
 * files inside them a second time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface.Definitions;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.SmoothProgress;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Interfaces;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Optimizer.Interfaces;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.Interfaces;
using DryIocAttributes;
using FileUtils = Dalrotia.Spotlight.Common.Utils.FileUtils;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Optimizer.Backend
{
    [ExportEx(typeof(IJunkScannerBackend))]
    [TransientReuse]
    public sealed class JunkFullScanner : IJunkScannerBackend
    {
        private readonly IDefinitionFile _definitionLoader;
        private readonly IRuleFactory _ruleFactory;
        private readonly IFileSystemLoaderFactory _fsLoaderFactory;
        private readonly SmoothProgressProvider _smoothProgressProvider;
        private readonly IGlobalSettings _settings;

        private readonly IFileSystemItemFactory _fsItemFactory = new FileSystemItemFactory();
        /// <summary>
        /// Set by Cancel and polled with WaitOne(0), which returns at once without blocking; Scan
        /// clears it at the start of each drive.
        /// </summary>
        private readonly ManualResetEvent _cancelled = new ManualResetEvent(false);
        /// <summary>
        /// Holds the current drive's file system only while Scan runs, so Cancel can stop a load in
        /// progress.
        /// </summary>
        private IFileSystem _fs;

        private readonly Serilog.ILogger _logger = LoggerFactory.GetLogger<JunkFullScanner>(Component.SystemSpeedup);
        /// <summary>
        /// Maps an extension pattern to its rule; filled through the callback given to the rule
        /// factory in LoadRules and cleared before each drive's rules are loaded.
        /// </summary>
        private readonly Dictionary<string, IRule> _extensionRules = new Dictionary<string, IRule>();
        /// <summary>
        /// Written under a lock because subfolders may be scanned in parallel; ScanFileExtensions
        /// reads it to skip items lying under a folder that was already reported.
        /// </summary>
        private readonly List<IFileSystemItem> _foundFolders = new List<IFileSystemItem>();
        private bool _skipSymLinks;

        public Action<string, bool> Log { get; set; }

        public JunkFullScanner(IDefinitionFile definitionLoader, IRuleFactory ruleFactory, IFileSystemLoaderFactory fsLoaderFactory, SmoothProgressProvider smoothProgressProvider, IGlobalSettings settings)
        {
            _definitionLoader = definitionLoader;
            _ruleFactory = ruleFactory;
            _fsLoaderFactory = fsLoaderFactory;
            _smoothProgressProvider = smoothProgressProvider;
            _settings = settings;
        }

        public event EventHandler<object> ItemFound;
        /// <summary>
        /// These delegates forward to the callback passed to ScanForItems, and only while that call
        /// is running.
        /// </summary>
        private OnItemFound _onItemFound;
        private OnProgress _onProgress;

        public void Cancel()
        {
            _fs?.CancelLoading();
            _cancelled.Set();
        }

        public void ScanForItems(IJunkScannerCallback callback, int sessionId)
        {
            // The callback is hooked in here and unhooked at the end, so the private delegates
            // stay null outside a scan.
            _onItemFound += callback.OnItemFound;
            _onProgress += callback.OnProgress;

            // If the settings give no locations, GetScanLocations falls back to the c drive.
            var drives = FileSystemHelper.GetLocalNtfsDrives(GetScanLocations());
            var progressSteps = GetProgressSteps(drives.Count);

            // Each drive uses two steps: Scan advances one after loading and rule setup, and the
            // loop below advances the other after the scan.
            _smoothProgressProvider.SetProgressSteps(progressSteps);
            _smoothProgressProvider.ProgressChanged += OnSmoothProgressChanged;
            _smoothProgressProvider.Run();

            foreach (var drive in drives)
            {
                if (_cancelled.WaitOne(0))
                    break;
                _logger.Verbose("Scanning start drive {Drive}", drive);
                Scan(drive, sessionId, true);
                _logger.Verbose("Scanning stop drive {Drive}", drive);

                _smoothProgressProvider.NextStep();
            }

            _smoothProgressProvider.ProgressChanged -= OnSmoothProgressChanged;

            // Progress 100 is sent even after a cancel, so the receiver always sees the scan end.
            _onProgress?.Invoke(100, string.Empty);

            _onItemFound -= callback.OnItemFound;
            _onProgress -= callback.OnProgress;
        }

        public void Dispose()
        {
            _cancelled.Dispose();
        }

        private void OnSmoothProgressChanged(object sender, ProgressEventArgs e)
        {
            _onProgress?.Invoke(e.Progress, string.Empty);
        }

        private int[] GetProgressSteps(int drivesCount)
        {
            // Integer split of 100 per drive, so with 3 drives each gets 33 and the steps are 13,
            // 33, 46, 66, 79, 99; the last one is then forced to 100. A drive count of 0 gives a
            // single step of 100.
            if (drivesCount <= 0)
                return new[] {100};
            // Each drive gets an equal integer share of 100, with a first step at 40 percent of
            // that share.
            var progressStep = 100 / drivesCount;
            var progressSteps = new List<int>();
            var prevStep = 0;
            for (var i = 0; i < drivesCount; i++)
            {
                progressSteps.Add((int) (progressStep * 0.4) + prevStep);
                progressSteps.Add(progressStep + prevStep);
                prevStep += progressStep;
            }

            //set last step to 100 always to close progress on the UI
            progressSteps[progressSteps.Count - 1] = 100;

            return progressSteps.ToArray();
        }

        private List<IRule> LoadRules(int sessionId)
        {
            var lines = new List<string>();
            // If the file is missing or empty, no lines are read, so no rules are created and
            // nothing is found.
            var content = _definitionLoader.ReadText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Junk.sdf"));
            if (!string.IsNullOrEmpty(content))
                lines.AddRange(content.Split('\n'));
            _ruleFactory.InitSession(sessionId);
            var result = new List<IRule>();
            var nr = 1;
            // The first line is skipped, and nr starts at 1 and is pre-incremented, so the first
            // rule line gets the number 2, which is its line number in the file.
            foreach (var line in lines.Skip(1))
            {
                // Dictionary.Add throws on a key that is already present, so two extension rules
                // with the same pattern raise an ArgumentException here.
                var rule = _ruleFactory.Create(line, (s, r) => _extensionRules.Add(s, r), ++nr);

                if (rule != null)
                    result.Add(rule);
            }

            _logger.Verbose("ntfs {RuleCount} rules from {LinesCount} lines for session {SessionId}", result.Count, lines.Count, sessionId);

            return result;
        }

        private List<KeyValuePair<IRule, Validities>> ValidateRules(IFileSystemItem folder, List<IRule> rulesToCheck)
        {
            var parts = folder.FullNameParts;
            // Each rule judges the folder's path parts; a validity of 0 means the rule neither
            // applies here nor further down, so it is dropped.
            return rulesToCheck.Select(r => new KeyValuePair<IRule, Validities>(r, r.CheckValidity(parts)))
                .Where(r => r.Value != 0).ToList();
        }

        private void ScanRulesForFolder(IFileSystemItem folder, List<IRule> rulesToCheck)
        {
            // ScanForItems always passes true, so reparse-point folders and everything below them
            // are not walked.
            if (_skipSymLinks && folder.Attributes.HasFlag(FileAttributes.ReparsePoint)) ///Symlinks
                return;
            var validRules = ValidateRules(folder, rulesToCheck);

            var activeRules = validRules.Where(r => (r.Value & Validities.Active) != 0).Select(r => r.Key).ToList();
            var recursiveRules = validRules.Where(r => (r.Value & Validities.InSubFolder) != 0).Select(r => r.Key).ToList();
            // Recursive rules carry on into subfolders: rules marked InSubFolder, plus active
            // rules flagged Recursive, which keep matching at every deeper level.
            recursiveRules.AddRange(activeRules.Where(r => r.Recursive));

            if (!activeRules.Any() && !recursiveRules.Any())
                return;

            var subFolders = folder.GetSubFolders();
            if (activeRules.Any())
            {
                CheckFolders(subFolders, activeRules);
                CheckFiles(folder, activeRules);
            }

            // With no recursive rules, or no subfolders, the walk stops at this folder.
            if (!recursiveRules.Any() || !subFolders.Any())
                return;

            // Wide folders of 10 or more subfolders are walked in parallel; ReportItem and the
            // item callbacks can therefore run on several threads at once.
            if (subFolders.Count >= 10)
                Parallel.ForEach(subFolders, sub => ScanRulesForFolder(sub, recursiveRules));
            else
                foreach (var subFolder in subFolders)
                    ScanRulesForFolder(subFolder, recursiveRules);
        }

        private void CheckFolders(List<IFileSystemItem> folders, List<IRule> activeRules)
        {
            if (!folders.Any())
                return;

            // check folders
            foreach (var rule in activeRules)
            {
                // The list is passed by ref, so a rule may replace it and later rules then see the
                // new list.
                var matched = rule.MatchItems(ref folders);
                foreach (var folder in matched)
                {
                    // Matched folders are recorded before being reported, so the extension pass
                    // can skip files beneath them.
                    lock (_foundFolders)
                        _foundFolders.Add(folder);
                    ReportItem(rule, folder);
                }
            }
        }

        private void CheckFiles(IFileSystemItem folder, List<IRule> activeRules)
        {
            // check files
            var files = folder.GetFiles();
            if (!files.Any())
                return;
            foreach (var rule in activeRules)
            {
                var matched = rule.MatchItems(ref files);
                foreach (var file in matched)
                    ReportItem(rule, file);
            }
        }

        private void ScanFileExtensions()
        {
            // Wildcards are stripped from the pattern, e.g. "*.tmp" becomes ".tmp", before the
            // file system is searched by extension.
            var foundExtensions = _extensionRules.AsParallel().Select(r => new {rule = r.Value, items = _fs.FindFilesByExtension(r.Key.Replace("*", string.Empty))}).ToList();

            foundExtensions.AsParallel().ForAll(f =>
            {
                if (_cancelled.WaitOne(0)) return;
                // A file is reported only if it is not under any folder already matched by a rule;
                // cancellation is checked once per extension group.
                foreach (var item in f.items)
                    if (!_foundFolders.AsParallel().Any(ff => item.IsChildQuick(ff)))
                        ReportItem(f.rule, item);
            });
        }

        private void ReportItem(IRule r, IFileSystemItem i)
        {
            var item = CreateFileItem(r, i);
            ItemFound?.Invoke(this, item);
            _onItemFound?.Invoke(item);
        }

        private void Scan(DriveInfo drive, int sessionId, bool skipSymLinks)
        {
            _logger.Debug("Started loading file system of drive {Name}", drive.Name);
            // The loop in ScanForItems has already checked for a cancel before this reset, and a
            // Cancel during this drive sets the event again.
            _cancelled.Reset();
            _skipSymLinks = skipSymLinks;

            _fs = new FileSystem();
            _fs.Load(drive, _fsLoaderFactory, _fsItemFactory);

            if (!_cancelled.WaitOne(0))
            {
                _extensionRules.Clear();
                var activeRules = LoadRules(sessionId);

                if (!_cancelled.WaitOne(0))
                {
                    _logger.Debug("Started scanning for junk rules on drive {Name}", drive.Name);

                    // This completes the drive's first progress step, once the file system is
                    // loaded and the rules are ready; it is skipped when the drive was cancelled.
                    _smoothProgressProvider.NextStep();
                    ScanRulesForFolder(_fs.Root, activeRules);
                    ScanFileExtensions();
                }
            }

            // Clearing the reference after each drive leaves Cancel nothing to stop between
            // drives.
            _fs = null;
            _logger.Debug("Ended scanning junk files on drive {Name}", drive.Name);
        }

        private FileResultItem CreateFileItem(IRule rule, IFileSystemItem item)
        {
            // ItemsCount is 1 for a file; for a folder it adds all nested items, so a folder
            // holding 4 items in total gives 5.
            var fi = new FileResultItem
            {
                Backend = ResultItemBackend.Service,
                CategoryId = rule.Category,
                Path = FileUtils.GetLongPathName(item.Path),
                FileName = FileUtils.GetLongPathName(item.Name),
                Size = item.FullSize,
                Attributes = (int) item.Attributes,
                ModifiedTime = item.Modified,
                Checked = rule.Checked,
                DefaultChecked = rule.Checked,
                ItemsCount = 1 + (!item.IsDirectory ? 0 : item.RecursiveSubItems.Count)
            };

            // Built from the long-path forms of folder and name, not from the item's raw values.
            fi.FullFileName = Path.Combine(fi.Path, fi.FileName);
            return fi;
        }

        private List<string> GetScanLocations()
        {
            var paths = _settings.Read(SettingsSections.SystemSpeedupAdvanced, "AdditionalLocations", string.Empty);
            if (!string.IsNullOrWhiteSpace(paths))
            {
                // The setting is a semicolon-separated list, and only the first character of each
                // entry is kept, so "D:\;E:" gives "D" and "E".
                return paths.Split(';').Select(drive => drive.FirstOrDefault().ToString()).ToList();
            }

            return new List<string> {"c"};
        }
    }
}
