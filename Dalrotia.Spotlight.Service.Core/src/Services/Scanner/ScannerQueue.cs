/*
 * Runs queued scanners one after another and starts the next one only when the current one reports
 * it has finished. StartScan stores the session, context and cancellation token that every run
 * shares, then starts the first scanner. Each finish is forwarded to subscribers, with the
 * finished scanner as sender, before the next scanner starts.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Service.Plugin.Interface;
using System;
using System.Threading;
using Dalrotia.Spotlight.Common.Interface.Issues;

namespace Dalrotia.Spotlight.Service.Core.Services.Scanner
{
    public class ScannerQueue : IIssueScanner
    {
        private int _sessionId;
        private ScanContext _context;
        private CancellationToken _cancellationToken;
        /// <summary>
        /// Scanners are removed as they start, so after a full run the queue is empty and Count
        /// returns zero until new ones are added.
        /// </summary>
        private List<IIssueScanner> _scanners = new List<IIssueScanner>();
        private IIssueScanner _currentScanner;
        public IEnumerable<IssueType> SupportedIssueTypes => Array.Empty<IssueType>();

        public event EventHandler<ProgressEventArgs> ScanProgressChanged;

        /// <summary>
        /// Raised when a scanner has finished all issue types.
        /// </summary>
        public event EventHandler<ScanFinishedEventArgs> ScanFinished;

        public void Add(IIssueScanner scanner)
        {
            _scanners.Add(scanner);
        }

        public int Count()
        {
            return _scanners.Count;
        }

        public void Clear()
        {
            _scanners.Clear();
        }

        public void StartScan(int sessionId, CancellationToken cancellationToken, ScanContext scanContext)
        {
            _sessionId = sessionId;
            _context = scanContext;
            _cancellationToken = cancellationToken;
            // OrderBy on a bool puts false first, so scanners supporting AutorunPlantedIssue run
            // before the rest, and each group keeps its relative order.
            _scanners = _scanners.OrderBy(s => !s.SupportedIssueTypes.Contains(IssueType.AutorunPlantedIssue)).ToList();

            StartNextScan();
        }

        private void ScannerScanProgressChanged(object sender, ProgressEventArgs e)
        {
            // Progress is forwarded with the current scanner as sender, so subscribers see which
            // scanner is reporting.
            ScanProgressChanged?.Invoke(_currentScanner, e);
        }

        private void ScannerScanFinished(object sender, ScanFinishedEventArgs e)
        {
            _currentScanner.ScanFinished -= ScannerScanFinished;
            _currentScanner.ScanProgressChanged -= ScannerScanProgressChanged;

            ScanFinished?.Invoke(_currentScanner, e);

            StartNextScan();
        }

        private void StartNextScan()
        {
            // Cancellation is checked here, between scanners, so once it is requested no further
            // queued scanner starts.
            if (!_scanners.Any() || _cancellationToken.IsCancellationRequested)
            {
                return;
            }

            _currentScanner = _scanners.First();
            _scanners.Remove(_currentScanner);
            _currentScanner.ScanFinished += ScannerScanFinished;
            _currentScanner.ScanProgressChanged += ScannerScanProgressChanged;
            _currentScanner.StartScan(_sessionId, _cancellationToken, _context);
        }
    }
}
