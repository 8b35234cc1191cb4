/*
 * Implements the scanner resolver interface without real work. StartScan reports 100% progress and
 * success synchronously, with null in place of the other two results. StartResolve runs on a
 * background task, emitting pseudo-random progress up to 100. It then reports success with one
 * finding per supported issue type. Detail lookups always return empty sequences.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Service.Plugin.Interface;

namespace Dalrotia.Spotlight.Service.Core.Services.Scanner
{
    public class FakeScannerResolver : IIssueScannerResolver
    {
        public IEnumerable<IssueType> SupportedIssueTypes { get; }
        public event EventHandler<Service.Plugin.Interface.ProgressEventArgs> ScanProgressChanged;
        public event EventHandler<Common.Interface.Issues.ScanFinishedEventArgs> ScanFinished;

        public FakeScannerResolver(IEnumerable<IssueType> issueTypes)
        {
            SupportedIssueTypes = issueTypes;
        }

        public void StartScan(int sessionId, CancellationToken cancellationToken, ScanContext scanContext)
        {
            // Both events fire on the caller's thread before StartScan returns; the session id,
            // token and context are ignored.
            ScanProgressChanged?.Invoke(this, new Service.Plugin.Interface.ProgressEventArgs(100, "", "", ""));
            ScanFinished?.Invoke(this,
                new Common.Interface.Issues.ScanFinishedEventArgs(OperationResult.Success, null, null));
        }

        public event EventHandler<Service.Plugin.Interface.ProgressEventArgs> ResolveProgressChanged;
        public event EventHandler<ResolveFinishedEventArgs> ResolveFinished;

        public void StartResolve(int sessionId, IEnumerable<IIssueDetail> itemsToExclude)
        {
            // StartResolve returns immediately, and the resolve events are raised from a
            // thread-pool thread.
            _ = Task.Run(() =>
            {
                var progressPct = 0.0;

                // The seed is the length of the first supported type's name, so the same type list
                // always produces the same progress sequence.
                var rnd = new Random(SupportedIssueTypes.First().ToString().Length);

                for (var i = 0; i < 100; i++)
                {
                    if (progressPct < 100)
                    {
                        // Next(10) adds 0 to 9 points, so a step may add nothing.
                        progressPct += rnd.Next(10);
                    }

                    if (progressPct > 100.0)
                    {
                        // For example, 97 + 8 = 105 is clamped to 100, reported, and ends the
                        // loop.
                        progressPct = 100.0;
                    }

                    ResolveProgressChanged?.Invoke(this,
                        new Service.Plugin.Interface.ProgressEventArgs(progressPct, "", "", ""));

                    if (progressPct > 99.9) break;

                    // The loop makes at most 100 reports with 300 ms pauses. If progress never
                    // reaches 100, the loop still ends after the last report and the resolve still
                    // finishes.
                    Thread.Sleep(300);
                }

                // Each supported type gets one Low-severity finding; the second list is empty.
                ResolveFinished?.Invoke(this,
                    new ResolveFinishedEventArgs(OperationResult.Success,
                        SupportedIssueTypes.Select(t => new Finding(t, 5UL, Severity.Low, ulong.MaxValue)).ToList(),
                        Array.Empty<Finding>()));
            });
        }

        public IEnumerable<IIssueDetail> GetDetails(IssueType issueType)
        {
            return Enumerable.Empty<IIssueDetail>();
        }

        public IEnumerable<IIssueDetail> GetFreeDetails(IssueType issueType)
        {
            return Enumerable.Empty<IIssueDetail>();
        }

        public bool ResolveEvenIfNothingWasReportedDueToLicense()
        {
            return false;
        }
    }
}
