/*
 * Builds the list of delayed startup commands for one session and later launches them.
 * GetDelayedItems opens an update on the registry boot store and walks every stored item. It keeps
 * those that belong to the session's user and are in the DelayLoad state, and returns them as
 * (target file, arguments) pairs, with an empty file name where the target no longer exists.
 * StartItems takes such a list, waits ten seconds, then launches each usable entry through
 * StartItem with a one-second gap. The session id is written onto the shared user-mode backend at
 * the start of GetDelayedItems.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.BootOptimizer;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.Interfaces;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer
{
    /// <summary>
    /// Delay load helper.
    /// </summary>
    [ExportEx(typeof(IBootDelayLoadHelper))]
    public class BootDelayLoadHelper : IBootDelayLoadHelper
    {
        /// <summary>
        /// Boot store opened for update and queried for items; every successful BeginUpdate on it
        /// is paired with EndUpdate in GetDelayedItems.
        /// </summary>
        private readonly IBootStoreServiceHost _bootStoreService;
        /// <summary>
        /// Receives the session id and supplies the user name that current-user items are matched
        /// against.
        /// </summary>
        private readonly IUserModeHelperBackend _userModeHelperBackend;
        /// <summary>
        /// Used only to test whether each delayed item's target file exists before it is returned.
        /// </summary>
        private readonly IFileSystemBackend _fileSystemBackend;

        private ILogger _logger = LoggerFactory.GetLogger(typeof(BootDelayLoadHelper), Component.ServiceSystemSpeedUp);

        /// <summary>
        /// Initializes a new instance of the <see cref="BootDelayLoadHelper"/> class.
        /// </summary>
        /// <param name="bootStoreService">The boot store service  <see cref="BootStoreService"/>.</param>
        /// <param name="userModeHelperBackend">Backend service providing user mode helpers.</param>
        /// <param name="fileSystemBackend">Backend service providing filesystem access for user mode.</param>
        public BootDelayLoadHelper(
            IBootStoreServiceHost bootStoreService,
            IUserModeHelperBackend userModeHelperBackend,
            IFileSystemBackend fileSystemBackend)
        {
            _bootStoreService = bootStoreService;
            _userModeHelperBackend = userModeHelperBackend;
            _fileSystemBackend = fileSystemBackend;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Maintainability",
            "CA1502:AvoidExcessiveComplexity",
            Justification = "Three branches and two returns.")]
        public List<(string, string)> GetDelayedItems(int sessionId)
        {
            var result = new List<(string, string)>();

            // The session id is set on the shared backend before anything else, so the GetUserName
            // call below runs after the backend has received this session.
            _userModeHelperBackend.SessionId = sessionId;

            var response = _bootStoreService.BeginUpdate(new BootStoreBeginEndUpdateArgs { Location = BootStoreLocation.Registry });

            // A failed BeginUpdate returns the empty list before the try block, so no EndUpdate is
            // sent for an update that was never opened.
            if (response.Response != Common.Interface.Response.EResponse.Success)
            {
                return result;
            }

            try
            {
                // Item ids are read with UseDatabaseReadonly set, and each item is fetched one by
                // one below with the same flag.
                var itemsResponse =
                    _bootStoreService.GetItems(
                        new BootStoreGetItemsArgs
                        { Location = BootStoreLocation.Registry, UseDatabaseReadonly = true });

                // A failed listing or a null id list yields an empty result; the finally block
                // still closes the update.
                if (itemsResponse.Response != Common.Interface.Response.EResponse.Success || itemsResponse.ItemIds == null)
                {
                    return result;
                }

                string currentUser = _userModeHelperBackend.GetUserName();

                foreach (var itemId in itemsResponse.ItemIds)
                {
                    var itemResponse =
                        _bootStoreService.GetItem(
                            new BootStoreGetDeleteArgs
                            {
                                ItemId = itemId,
                                Location = BootStoreLocation.Registry,
                                UseDatabaseReadonly = true
                            });

                    // Items that cannot be fetched are skipped one at a time, so one bad id does
                    // not end the walk.
                    if (itemResponse.Response != Common.Interface.Response.EResponse.Success || itemResponse.Item == null)
                    {
                        continue;
                    }

                    // The user filter runs before the state filter, and an item is returned only
                    // when both pass; e.g. a current-user item of another user is dropped even if
                    // it is marked DelayLoad.
                    if (!IsValidStartupAutorunItemForUser(itemResponse.Item, currentUser))
                    {
                        continue;
                    }

                    if (itemResponse.Item.OptimizedState != BootStoreItemState.DelayLoad)
                    {
                        continue;
                    }

                    // When the target file cannot be found, the file name is left empty, so
                    // StartItems skips the item as missing.
                    var prefix = _fileSystemBackend.FileExistsEnv(itemResponse.Item.TargetFile, true)
                        ? itemResponse.Item.TargetFile
                        : string.Empty;

                    // Arguments are passed as stored; only the file part is blanked for missing
                    // targets, and entries keep the order of the returned ids.
                    result.Add((prefix, itemResponse.Item.TargetArgs));
                }
            }
            finally
            {
                // Runs on every exit after a successful BeginUpdate, including the early return
                // above and any exception from the item calls.
                _bootStoreService.EndUpdate(new BootStoreBeginEndUpdateArgs { Location = BootStoreLocation.Registry });
            }

            return result;
        }

        public void StartItems(List<(string, string)> items)
        {
            // Blocks the calling thread for a fixed ten seconds before the first launch; e.g.
            // three valid items take at least about thirteen seconds in all.
            Thread.Sleep(TimeSpan.FromSeconds(10));

            foreach (var item in items)
            {
                // Entries blanked by GetDelayedItems for missing targets are logged and skipped
                // without the one-second pause.
                if (string.IsNullOrWhiteSpace(item.Item1))
                {
                    _logger.Warning("Invalid startup item {FileName}, e.g. does no longer exist", item.Item1);
                    continue;
                }

                _logger.Verbose("Start delayed: {FileName} {Args}", item.Item1, item.Item2);

                StartItem(item.Item1, item.Item2);

                // Spaces launches one second apart; the pause also follows the last item.
                Thread.Sleep(TimeSpan.FromSeconds(1));
            }
        }

        public void StartItem(string fileName, string args)
        {
            // Launch details, including what the two true flags select, are left to
            // ProcessLauncher.StartProcess.
            ProcessLauncher.StartProcess(fileName, args, true, true);
        }

        public string GetCommandLine()
        {
            // Returns the command line of the current process, not of any launched item.
            return Environment.CommandLine;
        }

        /// <summary>
        /// Determines whether the specified startup item is a valid startup autorun item
        /// for the given user.
        /// </summary>
        /// <param name="item">Startup item to be checked.</param>
        /// <param name="userName">User name to check.</param>
        /// <returns>True, if the item is for the specified user,
        /// false otherwise.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Maintainability",
            "CA1502:AvoidExcessiveComplexity",
            Justification = "Three branches and two returns.")]
        private bool IsValidStartupAutorunItemForUser(BootStoreItem item, string userName)
        {
            // All-users items are accepted for any user; current-user items must match the user
            // name ignoring case, and every other kind is rejected.
            switch (item.Kind)
            {
                case BootStoreItemKind.StartupAutorunAllUsersOs:
                case BootStoreItemKind.StartupAutorunAllUsersFs:
                    {
                        return true;
                    }

                case BootStoreItemKind.StartupAutorunCurrentUserOs:
                case BootStoreItemKind.StartupAutorunCurrentUserFs:
                    {
                        // Case is ignored with invariant rules, so a stored name "ADMIN" matches
                        // "admin".
                        return item.UserName.Equals(userName, StringComparison.InvariantCultureIgnoreCase);
                    }

                default:
                    return false;
            }
        }
    }
}
