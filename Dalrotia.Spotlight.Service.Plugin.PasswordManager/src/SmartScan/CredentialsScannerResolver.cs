using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;
using Dalrotia.Spotlight.Service.Plugin.Interface;
using Dalrotia.Spotlight.Service.Plugin.PasswordManager.BrowserCredentials;

using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.SmartScan
{
    [ExportEx( typeof( IIssueScannerResolver ) )]
    public class CredentialsScannerResolver : IIssueScannerResolver
    {
        private readonly CredentialIssueStorage _issueStorage;
        private readonly IBrowserCredentials _credentials;

        public CredentialsScannerResolver( CredentialIssueStorage issueStorage, IBrowserCredentials credentials )
        {
            _issueStorage = issueStorage;
            _credentials = credentials;
        }

        public event EventHandler< ProgressEventArgs > ScanProgressChanged;
        public event EventHandler< ProgressEventArgs > ResolveProgressChanged;
        public event EventHandler< ScanFinishedEventArgs > ScanFinished;
        public event EventHandler< ResolveFinishedEventArgs > ResolveFinished;

        public IEnumerable< IssueType > SupportedIssueTypes
        {
            get { yield return IssueType.BrowserCredentials; }
        }

        public IEnumerable< IIssueDetail > GetFreeDetails( IssueType issueType ) => GetDetails( issueType );

        public IEnumerable< IIssueDetail > GetDetails( IssueType issueType )
        {
            if( issueType != IssueType.BrowserCredentials )
            {
                return Enumerable.Empty< IIssueDetail >();
            }

            // Returns the live list, not a copy, so a scan started later changes what the caller
            // enumerates.
            return _issueStorage;
        }

        public bool ResolveEvenIfNothingWasReportedDueToLicense() => false;

        public void StartResolve( int sessionId, IEnumerable< IIssueDetail > itemsToExclude )
        {
            Task.Run( () =>
                      {
                          ResolveProgressChanged?.Invoke( this, new ProgressEventArgs( 100, "", "", "" ) );

                          // Resolve changes nothing: "before" is an empty finding and "after"
                          // repeats the current count, so the issue stays reported.
                          var before = new[] { new Finding( IssueType.BrowserCredentials, 0, Severity.Unknown, ulong.MaxValue ) };
                          var after = new[] { new Finding( IssueType.BrowserCredentials, ( uint ) _issueStorage.Count, Severity.Medium, ulong.MaxValue ) };

                          ResolveFinished?.Invoke( this, new ResolveFinishedEventArgs( OperationResult.Success, before, after, false ) );
                      } );
        }

        public void StartScan( int sessionId, CancellationToken cancellationToken, ScanContext scanContext )
        {
            // Cleared before the background task starts so a detail request made during the scan
            // never returns last scan's entries.
            _issueStorage.Clear();

            Task.Run( () =>
                      {
                          ScanProgressChanged?.Invoke( this, new ProgressEventArgs( 0, "", "", "" ) );
                          var result = OperationResult.Success;
                          string error = null;

                          try
                          {
                              // Any exception from reading passwords marks the scan failed, but
                              // ScanFinished is still raised so callers never wait forever.
                              ProcessChromeCredentials();
                          }
                          catch( Exception e )
                          {
                              result = OperationResult.Failure;
                              error = $"BrowserCredentials scan failed: {e.Message}";
                          }

                          ScanProgressChanged?.Invoke( this, new ProgressEventArgs( 100, "", "", "" ) );
                          // No finding at all when nothing was stored, rather than a zero-count
                          // finding.
                          var findings = !_issueStorage.Any()
                              ? Enumerable.Empty< Finding >()
                              : new[] { new Finding( IssueType.BrowserCredentials, ( uint ) _issueStorage.Count, Severity.Medium, ulong.MaxValue ) };

                          ScanFinished?.Invoke( this, new ScanFinishedEventArgs( result, findings, Enumerable.Empty< Prerequisite >(), error ) );
                      } );
        }

        private void ProcessChromeCredentials()
        {
            var passwords = _credentials.ReadPasswords();
            if( passwords.Any() )
            {
                // One detail per browser, carrying the number of saved passwords, e.g. 12 stored
                // passwords give one "chrome" entry with count 12.
                _issueStorage.Add( new PasswordManagerCredentialIssueDetail( "chrome", State.Detected, "chrome", ( uint ) passwords.Count ) );
            }
        }
    }
}
