/*
 * Defines the startup-resolver contract and an integrated implementation that sends startup issue
 * details to a boot apply service as one batched optimize request. Initialize must run before
 * Resolve, because it loads settings and stores the session id used in the request. Resolve looks
 * up each unresolved item in the disk boot store and builds the list of new states. It then
 * subscribes to Finished, calls Optimize and blocks on an auto-reset event until the Finished
 * handler unsubscribes itself and sets it. Items are marked Resolved only after that wait returns.
 */
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.BootOptimizer;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support;
using DryIoc;
using DryIocAttributes;
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Startup.Backend
{
    public interface IStartupResolver
    {
        /// <summary>
        /// Receives a message and a flag that is true for errors.
        /// </summary>
        Action<string, bool> Log { get; set; }

        void Initialize(int sessionId, ulong totalEntries);

        /// <summary>
        /// Method that optimizes the startup items
        /// </summary>
        /// <param name="itemIds">Items to be optimized</param>
        /// <returns>number of resolved items</returns>
        ulong Resolve(List<StartupEntriesIssueDetail> itemIds);
    }

    /// <summary>
    /// The "Integrated" key is the one StartupScannerResolver resolves when the
    /// IntegratedBootOptimizer feature is present.
    /// </summary>
    [ExportEx("Integrated", typeof(IStartupResolver))]
    [TransientReuse]
    public sealed class StartupResolver : ResolverBackendBase, IStartupResolver, IDisposable
    {
        private readonly IBootApplyServiceHost _bootApplyService;
        private readonly IBootStoreServiceHost _bootStoreService;
        private int _sessionId;
        /// <summary>
        /// Starts unsignaled and is set only by the Finished handler; auto-reset means each wait
        /// consumes one signal.
        /// </summary>
        private readonly System.Threading.AutoResetEvent _resolveFinished = new System.Threading.AutoResetEvent(false);

        public StartupResolver(IBootApplyServiceHost bootApplyService, IBootStoreServiceHost bootStoreService, IRegistry registry) : base(registry)
        {
            _bootApplyService = bootApplyService;
            _bootStoreService = bootStoreService;
        }

        public Action<string, bool> Log { get; set; }

        public void Initialize(int sessionId, ulong totalEntries)
        {
            LoadSettings();
            _sessionId = sessionId;
        }

        public ulong Resolve(List<StartupEntriesIssueDetail> itemIds)
        {
            ulong resolved = 0;
            try
            {
                var optimizeItems = new List<BootApplyOptimizeItem>();
                var resolvedItems = new List<StartupEntriesIssueDetail>();
                foreach (var item in itemIds)
                {
                    if (item.State == Common.Interface.Issues.State.Resolved)
                    {
                        continue;
                    }
                    // When resolving is disabled the item is still counted and later marked
                    // Resolved, but nothing is added to optimizeItems. For example, three
                    // unresolved items give resolved = 3 and an Optimize call with an empty list.
                    if (ResolveEnabled)
                    {
                        // Convert.ToInt32 throws for a non-numeric Id; the catch below then logs
                        // it and returns 0 for the whole batch.
                        var getItemArgs = new BootStoreGetDeleteArgs
                        {
                            Location = BootStoreLocation.Disk,
                            ItemId = Convert.ToInt32(item.Id)
                        };
                        var bootStoreItem = _bootStoreService.GetItem(getItemArgs).Item;
                        if (bootStoreItem == null)
                        {
                            Log?.Invoke($"Items with id {item.Id} is not found", true);
                            // A single missing item aborts the whole batch and returns 0; no item
                            // has been marked finished yet.
                            return 0;
                        }

                        optimizeItems.Add(new BootApplyOptimizeItem
                        {
                            Id = bootStoreItem.Id,
                            NewState = bootStoreItem.OptimizedState
                        });
                    }
                    // Items are marked finished only once Optimize has completed, below.
                    resolvedItems.Add(item);
                    resolved++;
                }

                // Subscribing before Optimize ensures a Finished raised during or right after the
                // call still reaches the handler.
                _bootApplyService.Finished += BootApplyServiceOnFinished;
                var optimizeArgs = new BootApplyOptimizeArgs
                {
                    Items = optimizeItems,
                    SessionId = _sessionId,
                    Origin = ChangeOrigin.UiModified
                };
                _bootApplyService.Optimize(optimizeArgs);

                // Blocks with no timeout. Once Finished fires, items are marked Resolved whatever
                // its optimized and cancelled flags were.
                _resolveFinished.WaitOne();

                resolvedItems.ForEach(item => item.State = Common.Interface.Issues.State.Resolved);
                return resolved;
            }
            catch (Exception ex)
            {
                Log?.Invoke("Resolve item error: " + ex.Message, true);
                return 0;
            }
        }

        /// <summary>
        /// Releases the wait handle. Resolve must not be called after this.
        /// </summary>
        public void Dispose()
        {
            _resolveFinished.Dispose();
        }

        /// <summary>
        /// Unsubscribes itself first, so a later Resolve call adds exactly one handler again.
        /// </summary>
        private void BootApplyServiceOnFinished(bool optimized, bool cancelled)
        {
            _bootApplyService.Finished -= BootApplyServiceOnFinished;
            _resolveFinished.Set();
        }
    }
}
