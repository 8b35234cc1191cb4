using System;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.LansazoSmartScan
{
    /// <summary>
    /// Starts a resolve in the scanner service for the user's session, on a pool thread since the
    /// listeners of ResolveStarted may wait for a running scan to end. The service's
    /// ResolveFinished is passed on.
    /// </summary>
    [ExportEx(typeof(IIssuesResolver))]
    internal sealed class IssuesResolver : IIssuesResolver
    {
        private readonly ISmartScannerServiceClient _scannerService;
        private readonly IProcessAccess _processAccess;
        private readonly ITaskRunner _taskRunner;
        private readonly ILogger _logger = LoggerFactory.GetLogger<IssuesResolver>();

        public IssuesResolver(ISmartScannerServiceClient scannerService, IProcessAccess processAccess, ITaskRunner taskRunner)
        {
            _scannerService = scannerService;
            _processAccess = processAccess;
            _taskRunner = taskRunner;
            _scannerService.ResolveFinished += (sender, args) => ResolveFinished?.Invoke(this, args);
        }

        public event EventHandler ResolveStarted;

        public event EventHandler<SmartScannerResolveFinishedArgs> ResolveFinished;

        public void Resolve(IssueType[] issueTypes, string[] issueDetailIdsToExclude)
        {
            _taskRunner.StartOnThreadPoolThread(() =>
            {
                ResolveStarted?.Invoke(this, EventArgs.Empty);

                int sessionId;
                using (var currentProcess = _processAccess.GetCurrentProcess())
                {
                    sessionId = currentProcess.SessionId;
                }

                var response = _scannerService.StartResolve(new SmartScannerStartResolveArgs
                {
                    SessionId = sessionId,
                    IssueTypes = issueTypes.ToList(),
                    IssueDetailIdToExclude = issueDetailIdsToExclude.ToList()
                });

                if (response?.IsSuccess() != true)
                {
                    _logger.Error("SmartScannerServiceClient.StartResolve returned: {Response}", response?.Response);
                }
            });
        }
    }
}
