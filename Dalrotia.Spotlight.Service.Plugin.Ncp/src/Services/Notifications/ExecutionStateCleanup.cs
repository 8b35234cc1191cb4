/*
 * Clears the stored execution-running mark in the NCP scheduler record each time the presenter or
 * the inbox reports that it closed. The subscription is made in the constructor and lasts until
 * Dispose.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.Notifications 
{
    using System;
    using System.Reactive;
    using System.Reactive.Linq;
    using global::Serilog;
    using Dalrotia.Spotlight.Common.Utils.Logging;
    using Dalrotia.Spotlight.Common.Interface.Arguments;
    using Dalrotia.Oxygen.Ncp.Db;
    using global::Dalrotia.Spotlight.Common.Interface.Management;
    using global::Dalrotia.Spotlight.Service.Core.Notifications;
    using global::DryIocAttributes;

    [ExportEx(typeof(IManagedService))]
    internal sealed class ExecutionStateCleanup : IManagedService, IDisposable
    {
        private readonly IDisposable _subscription;
        private readonly ILogger _logger = LoggerFactory.GetLogger<ExecutionStateCleanup>();

        public ExecutionStateCleanup(IPresenterStateService messaging, IInboxStateService inbox, INcpStorage storage)
        {
            // Merge lets either feed trigger the clear; the emitted value itself is not used.
            this._subscription = messaging.ClosedFeed.Merge(inbox.ClosedFeed).Subscribe(
                _ => {
                    // Failures are caught inside the handler, so one failed clear is logged and
                    // later close events still reach this subscription.
                    try 
                    {
                        this._logger.Verbose("Clearing execution state");
                        storage.SchedulerRecord.ClearExecutionRunning();
                    }
                    catch(Exception e) 
                    {
                        this._logger.Warning(e, "Clear Execution State failed");
                    }
                });
        }

        public void Dispose() => this._subscription.Dispose();
    }
}
