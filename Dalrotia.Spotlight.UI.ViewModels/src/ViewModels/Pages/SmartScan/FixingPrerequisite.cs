/*
 * Decides whether the processes named by the prerequisites selected for fixing must be closed
 * before a fix can go on. If they must, it keeps a dialog listing them open until they are gone or
 * the user closes it. Check returns true when the fix may proceed at once. It returns false when
 * the caller must wait for the callback it passed, which OnPopupClose runs when the dialog ends. A
 * thread-pool loop polls the running processes each second and refreshes the dialog on the UI
 * thread, and a cancellation token shared with OnPopupClose stops that polling once the dialog
 * closes.
 */
namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using Dalrotia.Spotlight.Common.Interface;
    using Dalrotia.Spotlight.Common.Interface.Issues;
    using Dalrotia.Spotlight.Common.Interface.Services;
    using Serilog;
    using Dalrotia.Spotlight.Common.Utils;
    using Dalrotia.Spotlight.Common.Utils.Logging;
    using Dalrotia.Spotlight.UI.Common.EventArgs;
    using Dalrotia.Spotlight.UI.Common.Interfaces;
    using Dalrotia.Spotlight.UI.Common.ViewModels;
    using Dalrotia.Spotlight.Common.Interface.Extensions;
    using Dalrotia.Spotlight.UI.ViewModels.SmartScanResultItems;
    using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan.ModalDialogs;
    using DryIocAttributes;
    using Dalrotia.Spotlight.Core.Ui.Foundation;

    [ExportEx(typeof(IFixingPrerequisite))]
    public sealed class FixingPrerequisite : IFixingPrerequisite, IDisposable
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger<FixingPrerequisite>();

        private readonly ISmartScanResult _smartScanResult;
        private readonly ICloseBrowsersDialogViewModel _closeBrowsersDialogViewModel;
        private readonly IMessageBox _messageBox;
        private readonly ILicenseServiceClient _licenseService;
        private readonly IUiThreadDispatcher _uiThreadDispatcher;
        private readonly IProcessAccess _processAccess;
        private readonly IFileVersionInfoFactory _fileVersionInfoFactory;
        private readonly ITaskRunner _taskRunner;

        private Action _onPopupClose;
        private CancellationTokenSource _cancellationTokenSource;

        public FixingPrerequisite(
            ISmartScanResult smartScanResult,
            IMessageBox messageBox,
            ILicenseServiceClient licenseService,
            IUiThreadDispatcher uiThreadDispatcher,
            ICloseBrowsersDialogViewModel closeBrowsersDialogViewModel,
            IProcessAccess processBackend,
            IFileVersionInfoFactory fileVersionInfoFactory,
            ITaskRunner taskRunner)
        {
            _smartScanResult = smartScanResult;
            _messageBox = messageBox;
            _licenseService = licenseService;
            _uiThreadDispatcher = uiThreadDispatcher;
            _closeBrowsersDialogViewModel = closeBrowsersDialogViewModel;
            _processAccess = processBackend;
            _fileVersionInfoFactory = fileVersionInfoFactory;
            _taskRunner = taskRunner;
        }

        public bool Check(Action onPopupClose)
        {
            // With no visible window among the listed processes, any remaining instances are
            // hidden or suspended, so they are ended here without asking and the fix proceeds.
            if (!GetVisibleProcessNames().Any())
            {
                GetBackgroundProcesses().ForEach(p => p.Kill());
                return true;
            }

            // Free licenses skip the dialog and proceed even while listed applications are
            // visible.
            if (_licenseService?.GetMainLicense()?.License?.Type == Acp.Resources.ConnectServices.LicenseType.Free)
                return true;

            // The callback is stored for OnPopupClose, which runs it when the dialog ends, and a
            // new token source is made on each call that reaches the dialog.
            _onPopupClose = onPopupClose;
            _cancellationTokenSource = new CancellationTokenSource();

            _taskRunner.RunOnThreadPoolThread(() =>
            {
                var dialogIsShown = false;

                do
                {
                    // Names are joined with a newline plus a bullet, and a leading bullet is added
                    // when shown; for the names A and B the dialog text is " • A", a newline, then
                    // " • B".
                    var processNames = string.Join($"{Environment.NewLine} • ", GetVisibleProcessNames());

                    Logger.Verbose("Found running applications: {ProcessNames}", processNames);

                    _uiThreadDispatcher.Invoke(() =>
                    {
                        // The first pass opens the dialog and later passes only replace its list;
                        // the flag is read and written only inside these UI-thread callbacks.
                        if (dialogIsShown)
                        {
                            _messageBox.UpdateContent($" • {processNames}");
                        }
                        else
                        {
                            _messageBox.Show(_closeBrowsersDialogViewModel, null, $" • {processNames}", OnPopupClose);

                            dialogIsShown = true;
                        }
                    });

                    // The wait handle is signalled when OnPopupClose cancels the token, so closing
                    // the dialog ends the loop at once and skips the automatic close below;
                    // otherwise the list is rechecked after one second.
                    if (_cancellationTokenSource.Token.WaitHandle.WaitOne(1000))
                        return;

                } while (GetVisibleProcessNames().Any());

                // This point is reached once no listed application shows a window, so the dialog
                // is closed and an Ok result is reported, which ends background instances and runs
                // the caller's callback.
                _uiThreadDispatcher.Invoke(() =>
                {
                    _messageBox.Close();
                    OnPopupClose(new ModalDialogResultEventArgs(ModalDialogResult.Ok));
                });

            }, _cancellationTokenSource.Token);

            return false;
        }

        public void Dispose()
        {
            _cancellationTokenSource?.Dispose();
        }

        private IDictionary<string, IEnumerable<IProcess>> GetRunningProcesses()
        {
            // Maps each name to its instances in the current session and drops names with no such
            // instance; the names are already distinct, which keeps ToDictionary from throwing on
            // a duplicate key.
            return GetProcessesToClose()
                .Select(p => (p, _processAccess.GetProcesses(p).Where(p2 => p2.IsInCurrentSession)))
                .Where(p => p.Item2.Any())
                .ToDictionary(p => p.p, p => p.Item2);
        }

        private IEnumerable<string> GetVisibleProcessNames()
        {
            // A name counts as visible if at least one of its instances has a visible window and
            // is not suspended; the first instance of that name is passed on for the friendly-name
            // lookup.
            return _processAccess.GetFriendlyProcessNames(
                GetRunningProcesses()
                    .Where(p => p.Value.Any(i => i.IsVisible && !i.IsSuspended))
                    .Select(p => p.Value.FirstOrDefault()),
                _fileVersionInfoFactory);
        }

        private IEnumerable<IProcess> GetBackgroundProcesses()
        {
            // Selects the names that have any hidden or suspended instance and returns every
            // instance of those names.
            return GetRunningProcesses()
                .Where(p => p.Value.Any(i => !i.IsVisible || i.IsSuspended))
                .SelectMany(p => p.Value);
        }

        private List<string> GetProcessesToClose()
        {
            var prerequisites = _smartScanResult.PrerequisitesSelectedForFixing?.ToList();

            // A null or empty selection gives an empty list, so the callers find no processes and
            // Check proceeds.
            if (prerequisites == null || !prerequisites.Any())
            {
                Logger.Verbose("No or empty prerequisites for fixing");

                return new List<string>();
            }

            var processesList = new List<string>();

            foreach (var prerequisite in prerequisites)
            {
                if (prerequisite.ProcessesToClose != null)
                {
                    processesList.AddRange(prerequisite.ProcessesToClose);
                }
            }

            Logger.Verbose("Prerequisites processes to close: {Processes}", string.Join("|", processesList));

            // Several prerequisites may name the same process, so duplicates are removed after
            // logging.
            return processesList.Distinct().ToList();
        }

        private void OnPopupClose(ModalDialogResultEventArgs args)
        {
            // Stops the polling loop whether the user closed the dialog or the loop closed it.
            _cancellationTokenSource.Cancel();

            if (args.Result == ModalDialogResult.Ok)
            {
                GetBackgroundProcesses().ForEach(p => p.Kill());
            }

            // The callback is cleared after the call so that a second close does not run the
            // caller's callback again.
            _onPopupClose?.Invoke();
            _onPopupClose = null;
        }
    }
}
