/*
 * Scans browser cookies and deletes them per browser. RunScan attaches OnItemFound to the worker
 * scanner, so each cookie found is stored under a category keyed by a hash of "PPW_" plus the
 * browser name. The limiter then marks entries beyond the fix limit and counts the findings that
 * ShowScanned accepts. GetDetails builds one detail per category from the same storage, using the
 * same filter. RunResolve collects the entries of every category that is not excluded, deletes
 * those the limiter allows, reports progress and releases the worker resolver. Storage is filled
 * only by a scan and emptied by ClearStorage, so a resolve finds nothing unless a scan has run
 * first.
 */
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.Interface;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Cookies.Backend;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Cookies.Backend.CookieInfos;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Junk;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support;
using DryIocAttributes;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Cookies
{
   [ExportEx(typeof(IIssueScannerResolver))]
   public class CookiesScannerResolver: ScannerResolverBase
   {
      /// <summary>
      /// One limit shared by the scanner's ScanBrowsers call and the resolver's Initialize call.
      /// </summary>
      private static readonly TimeSpan ScanResolveTimeout = TimeSpan.FromMinutes(5);

      /// <summary>
      /// Tagged General, while the logger passed to the base class is tagged PrivacyPal.
      /// </summary>
      private readonly ILogger _logger = LoggerFactory.GetLogger<CookiesScannerResolver>(Common.Utils.Logging.Component.General);

      private readonly IWorkerBrowserCookiesScanner _scanner;
      private readonly IWorkerBrowserCookiesResolver _resolver;
      private readonly ICookiesLimiter _limiter;
      /// <summary>
      /// Kept for the lifetime of the instance; the scan fills it, resolve and detail calls read
      /// it, and ClearStorage empties it.
      /// </summary>
      private readonly CookiesIssueStorage _storage = new CookiesIssueStorage();
      /// <summary>
      /// Gives each cookie entry its Id. Its prefix differs from the one the storage uses for its
      /// category keys.
      /// </summary>
      private readonly UniqueIdGenerator _idGenerator = new UniqueIdGenerator("Cookies");
      private readonly IResolverLoggerFactory _resolverLoggerFactory;

      protected override IssueType SupportedIssueType => IssueType.BrowserCookies;

      /// <summary>
      /// The registry and mode are only passed on to the base class; this class keeps the other
      /// dependencies.
      /// </summary>
      public CookiesScannerResolver(IWorkerBrowserCookiesScanner scanner, IWorkerBrowserCookiesResolver resolver, IRegistry registry, ICookiesLimiter limiter,
         ICookiesScannerResolverMode mode, IResolverLoggerFactory resolverLoggerFactory)
         : base(LoggerFactory.GetLogger<CookiesScannerResolver>(Common.Utils.Logging.Component.PrivacyPal), registry, mode)
      {
         _limiter = limiter;
         _scanner = scanner;
         _resolver = resolver;
         _resolverLoggerFactory = resolverLoggerFactory;
      }

      /// <summary>
      /// True only when there are entries and every one of them was skipped by the fix limit.
      /// </summary>
      public override bool ResolveEvenIfNothingWasReportedDueToLicense()
      {
         // The Any check is needed because All is true on an empty storage. For example, one
         // category with two entries that are both SkippedPartialFixLimitReached gives true; if
         // one of them is Untouched, the result is false.
         return _storage.Any(cat => cat.Value.Entries.Count > 0) && _storage.All(cat => cat.Value.Entries.All(e => e.Resolved == ResolveStatus.SkippedPartialFixLimitReached));
      }

      public override IEnumerable<IIssueDetail> GetFreeDetails(IssueType issueType)
      {
         // Free details are the full details; this type has no separate free view.
         return this.GetDetails(issueType);
      }

      public override IEnumerable<IIssueDetail> GetDetails(IssueType issueType)
      {
         if (issueType != SupportedIssueType)
         {
            // Any other issue type gets an empty list, not an error.
            return Enumerable.Empty<BrowserCookiesDetail>();
         }

         // ShowScanned is the same filter RunScan uses for its total, so each category's count
         // follows the same rule as the findings.
         return _storage.ToDetailsList(_limiter.ShowScanned);
      }

      protected override void ClearStorage()
      {
         // After this call, RunResolve and SumUpItems report zero until another scan refills the
         // storage.
         _storage.Clear();
      }

      protected override void RunScan(out ulong findings, out ulong freeFindings)
      {
         try
         {
            // Entries arrive through this handler while ScanBrowsers runs, so it must be attached
            // before the scan.
            _scanner.OnItemFound += OnItemFound;

            _logger.Verbose("({SupportedIssueType}) Running scan ({SessionId})", SupportedIssueType, this.SessionId);
            // Cookies found during this call are added to _storage through OnItemFound. The loop
            // below counts whatever the storage holds afterwards.
            _scanner.ScanBrowsers(SessionId, this.CancellationToken, ScanResolveTimeout);

            long totalIssues = 0;

            // Init runs once per scan, before any entry is checked. ExceedsLimit is then called
            // once per stored entry, in category and entry order.
            _limiter.Init(ResolverModeSelector.Mode);
            _storage.Values.ForEach(i => i.Entries.ForEach(e =>
            {
               if (_limiter.ExceedsLimit())
               {
                  // The limit check runs per entry, before counting, so a marked entry can still
                  // be counted if ShowScanned accepts it.
                  e.Resolved = ResolveStatus.SkippedPartialFixLimitReached;
               }
               if (_limiter.ShowScanned(e.Resolved))
               {
                  totalIssues++;
               }
            }));


            _logger.Verbose("({SupportedIssueType}) Scan finished: {TotalIssues}", SupportedIssueType, totalIssues);

            findings = (ulong)totalIssues;
         }
         catch (Exception ex)
         {
            _logger.Error(ex, "({SupportedIssueType}) Scan error.", SupportedIssueType);
            // Entries stored before the exception stay in storage; only the reported count is
            // zeroed.
            findings = 0;
         }
         finally
         {
            // Detaching on every path means a later scan attaches the handler only once, so
            // cookies are not stored twice.
            _scanner.OnItemFound -= OnItemFound;
         }

         // Every finding counts as free; on error both are zero.
         freeFindings = findings;
      }

      protected override double ProgressStep() => 10;

      protected override void RunResolve(List<IIssueDetail> itemsToExclude, out ulong resolved, out ulong unresolved)
      {
         // With nothing stored, the resolver is neither initialized nor released.
         if (!_storage.Any())
         {
            _logger.Information("({SupportedIssueType}) No categories present to resolve", SupportedIssueType);
            resolved = 0;
            unresolved = 0;
            return;
         }

         ulong resolvedTotal = 0;
         ulong unresolvedTotal = 0;
         List<CookiesIssueStorageItemEntry> itemsToResolve = new List<CookiesIssueStorageItemEntry>();
         foreach (var categoryId in _storage.Keys)
         {
            // Exclusion is checked by category key, so a category is either taken whole or left
            // whole.
            if (IsExcluded(categoryId, itemsToExclude))
            {
               _logger.Verbose("({SupportedIssueType}) Excluding all items of category {CategoryId}", SupportedIssueType, categoryId);
               // Excluded categories count as unresolved and keep their state; included ones are
               // marked Resolved before any delete is attempted.
               unresolvedTotal += (ulong) _storage[categoryId].Entries.Count;
            }
            else
            {
               _logger.Verbose("({SupportedIssueType}) Adding all items of category {CategoryId}", SupportedIssueType, categoryId);
               itemsToResolve.AddRange(this._storage[categoryId].Entries);
               _storage[categoryId].State = State.Resolved;
            }
         }

         // Called once per run, before any entry is deleted; Release after the loop ends the
         // session.
         _resolver.Initialize(this.SessionId, ScanResolveTimeout);

         // Resolve calls Update with the current mode, while RunScan calls Init.
         _limiter.Update(ResolverModeSelector.Mode);
         // The second argument is true only in Full mode.
         using (var loggerResolver = _resolverLoggerFactory.CreateLogger($"Cookies", ResolverModeSelector.Mode == ResolverMode.Full))
         {

            double progress = 0;
            // Each entry advances progress by an equal share; e.g. 4 entries give 25 per step,
            // ending at 100.
            double step = 100.0 / itemsToResolve.Count;
            foreach (CookiesIssueStorageItemEntry item in itemsToResolve)
            {
               // The limiter decides from the entry's current status. A refused entry is only
               // logged, but it still advances progress.
               if (_limiter.CanResolve(item.Resolved))
               {
                  // Only successful deletes are counted. unresolvedTotal grows only for excluded
                  // categories, so failed or refused entries appear in neither total.
                  if (this._resolver.Resolve(item))
                  {
                     resolvedTotal++;
                  }
                  // Logged by status rather than by the return value, so only entries whose status
                  // is Succeeded reach the resolve log.
                  if (item.Resolved == ResolveStatus.Succeeded)
                  {
                     loggerResolver.ResolveCookie(item.Cookie.Domain, item.Cookie.FileName);
                  }
               }
               else
               {
                  _logger.Verbose("Skipping item {Id}", item.Id);
               }
               progress += step;
               UpdateResolveProgress(progress);
            }
         }

            // Released after the loop even when no entry was deleted.
            this._resolver.Release();
            // Only writes a debug line for each listed browser that still has a running process;
            // nothing is closed.
            LogAllRunningBrowsers();

         _logger.Debug("({SupportedIssueType}) Items resolved: {TotalResolvedEntries}, unresolved: {TotalUnresolvedEntries}",
            SupportedIssueType, resolvedTotal, unresolvedTotal);

         resolved = resolvedTotal;
         unresolved = unresolvedTotal;
      }

      /// <summary>
      /// Counts every entry in categories not excluded, whatever its resolve status.
      /// </summary>
      protected override void SumUpItems(List<IIssueDetail> itemsToExclude, out ulong total)
      {
         // Uses the same empty check and the same per-category exclusion as RunResolve, so the
         // total equals the number of entries RunResolve would consider.
         if (!_storage.Any())
         {
            _logger.Information("({SupportedIssueType}) No categories present to resolve", SupportedIssueType);
            total = 0;
            return;
         }

         ulong unresolvedTotal = 0;
         foreach (var categoryId in _storage.Keys)
         {
            if (!IsExcluded(categoryId, itemsToExclude))
            {
               _logger.Verbose("({SupportedIssueType}) Adding all items of category {CategoryId}", SupportedIssueType, categoryId);
               unresolvedTotal += (ulong) _storage[categoryId].Entries.Count;
            }
         }

         total = unresolvedTotal;
      }

      protected override IEnumerable<Prerequisite> GetPrerequisites()
      {
         var result = new List<Prerequisite>();
         // One prerequisite per known category. A category whose name matches none of these adds
         // nothing, and the match is exact and case-sensitive.
         foreach (var cat in _storage.Values)
         {
            // Category names are the "PPW_" prefix plus the scanner's browser name, as built in
            // OnItemFound. Each maps to the process names the resolve needs checked.
            if (cat.CategoryName.Equals("PPW_chrome"))
            {
               result.Add(new Prerequisite(this.SupportedIssueType, new[] { "chrome.exe" }));
            }
            else if (cat.CategoryName.Equals("PPW_chromium"))
            {
               result.Add(new Prerequisite(this.SupportedIssueType, new[] { "chromium.exe" }));
            }
            else if (cat.CategoryName.Equals("PPW_firefox"))
            {
               result.Add(new Prerequisite(this.SupportedIssueType, new[] { "firefox.exe" }));
            }
            else if (cat.CategoryName.Equals("PPW_iexplore"))
            {
               result.Add(new Prerequisite(this.SupportedIssueType, new[] { "iexplore.exe" }));
            }
            else if (cat.CategoryName.Equals("PPW_spartanedge"))
            {
               // This category is checked against two process names, not one.
               result.Add(new Prerequisite(this.SupportedIssueType, new[] { "MicrosoftEdge.exe", "MicrosoftEdgeCP.exe" }));
            }
            else if (cat.CategoryName.Equals("PPW_chromiumedge"))
            {
               result.Add(new Prerequisite(this.SupportedIssueType, new[] { "msedge.exe" }));
            }
            else if (cat.CategoryName.Equals("PPW_opera"))
            {
               result.Add(new Prerequisite(this.SupportedIssueType, new[] { "opera.exe" }));
            }
            else if (cat.CategoryName.Equals("PPW_safari"))
            {
               result.Add(new Prerequisite(this.SupportedIssueType, new[] { "safari.exe" }));
            }
            else if (cat.CategoryName.Equals("PPW_vivaldi"))
            {
               result.Add(new Prerequisite(this.SupportedIssueType, new[] { "vivaldi.exe" }));
            }
         }

         return result;
      }

      private void LogAllRunningBrowsers()
      {
         // Names are given without ".exe" because GetProcessesByName expects the bare process
         // name. The list is not the same set as in GetPrerequisites: it has no chromium or
         // vivaldi.
         var browsers = new[] { "chrome", "iexplore", "firefox", "opera", "safari", "MicrosoftEdge", "MicrosoftEdgeCP", "msedge" };
         foreach (string browser in browsers)
         {
            var processes = Process.GetProcessesByName(browser);
            if (processes.Any())
            {
               _logger.Debug("Browser process {BrowsersProcess} is still running", browser);
            }
         }
      }

      /// <summary>
      /// Raised by the scanner during ScanBrowsers and attached only while RunScan runs.
      /// </summary>
      private void OnItemFound(object sender, CookieFoundEventArgs args)
      {
         // Each entry starts Untouched; RunScan may then mark it SkippedPartialFixLimitReached.
         _logger.Verbose("({SupportedIssueType}) Entry found: {FileName} | {Domain}", SupportedIssueType, args.Item.FileName, args.Item.Domain);
         // Browser name becomes the category, so all cookies of one browser share one detail.
         _storage.Add("PPW_" + args.Item.BrowserName, new CookiesIssueStorageItemEntry() {Id = _idGenerator.Get(), Cookie = args.Item, Resolved = ResolveStatus.Untouched});
      }
   }
}
