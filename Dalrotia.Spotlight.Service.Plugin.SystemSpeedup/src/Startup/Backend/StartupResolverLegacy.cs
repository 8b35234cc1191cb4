/*
 * A legacy IStartupResolver that optimizes startup entries one at a time, starting the
 * device-optimization executable once per item. Resolve(list) skips items that are already
 * resolved, calls Resolve(item) on the rest, and marks and counts each item that reports success.
 * Initialize only loads settings; this class ignores the session id.
 */
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support;
using DryIoc;
using DryIocAttributes;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Startup.Backend
{
    [ExportEx("Legacy", typeof(IStartupResolver))]
    [TransientReuse]
    public class StartupResolverLegacy : ResolverBackendBase, IStartupResolver
    {
        private readonly IDeviceOptimization _deviceOptimization;

        public StartupResolverLegacy(IDeviceOptimization deviceOptimization, IRegistry registry) : base(registry)
        {
            _deviceOptimization = deviceOptimization;
        }

        public Action<string, bool> Log { get; set; }

        public void Initialize(int sessionId, ulong totalEntries)
        {
            LoadSettings();
        }

        public ulong Resolve(List<StartupEntriesIssueDetail> itemIds)
        {
            // This is a 32-bit counter that is widened to ulong on return.
            uint resolved = 0;
            foreach (var item in itemIds)
            {
                if (item.State == Common.Interface.Issues.State.Resolved)
                {
                    continue;
                }
                if (Resolve(item))
                {
                    item.State = Common.Interface.Issues.State.Resolved;
                    resolved++;
                }
            }
            return resolved;
        }

        public bool Resolve(StartupEntriesIssueDetail item)
        {
            try
            {
                Log?.Invoke("Deleting file " + item.Id, false);
                OptimizeStartupItem(item);
                // Returns true even when the executable is not installed or OptimizeStartupItem
                // caught an error, so such items are still counted as resolved.
                return true;
            }
            catch (Exception ex)
            {
                Log?.Invoke("Resolve item error: " + ex.Message, true);
                return false;
            }
        }

        private void OptimizeStartupItem(StartupEntriesIssueDetail item)
        {
            // With resolving disabled, the item is marked Resolved without running anything.
            if (!ResolveEnabled)
            {
                item.State = Common.Interface.Issues.State.Resolved;
                return;
            }
            if (_deviceOptimization.IsInstalled && ResolveEnabled)
            {
                Log?.Invoke("Optimizing boot entry " + item.Name + " (" + item.Id + ")", false);
                try
                {
                    // The prefix is removed wherever it appears, so "StartupEntry-42" becomes
                    // "42".
                    var startupItemId = item.Id.Replace("StartupEntry-", string.Empty);

                    var psi = new ProcessStartInfo();
                    psi.FileName = _deviceOptimization.FileName;
                    // Quotes are removed and trailing backslashes are trimmed so the value can be
                    // wrapped in quotes. A backslash just before the closing quote would escape it
                    // under Windows command-line parsing, so C:\dir\ is passed as "C:\dir".
                    psi.Arguments = "OptimizeStartupEntries \"" + startupItemId.Replace("\"", string.Empty).TrimEnd('\\') + "\"";
                    psi.CreateNoWindow = true;
                    psi.WindowStyle = ProcessWindowStyle.Hidden;
                    // Waits up to 60 seconds. When no process starts, the null-conditional skips
                    // the wait, and the exit result is ignored.
                    Process.Start(psi)?.WaitForExit(60000);
                }
                catch (Exception ex)
                {
                    // The error is logged with the error flag false and is not rethrown, so
                    // Resolve(item) still returns true.
                    Log?.Invoke("Startup optimization error: " + ex.Message, false);
                }
            }
        }
    }
}
