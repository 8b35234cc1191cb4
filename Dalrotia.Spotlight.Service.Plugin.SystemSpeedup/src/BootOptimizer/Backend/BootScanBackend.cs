/*
 * Collects startup items for a session from StartupSearchHelper, with one source for each of
 * files, registry, services and scheduled tasks. GetStartupItems picks the source by kind and
 * widens the typed list to IStartupItemBase, and each typed getter can also be called on its own.
 * Every getter catches any search exception, logs it and returns an empty list, so callers see a
 * failure the same way as having no items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.BootOptimizer;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.Backend
{
    [ExportEx(typeof(IBootScanBackend))]
    public class BootScanBackend : IBootScanBackend
    {
        /// <summary>
        /// Shared static logger for all instances; every getter reports its errors here.
        /// </summary>
        private static readonly ILogger Logger = LoggerFactory.GetLogger(typeof(BootScanBackend));

        private readonly StartupSearchHelper _startupSearchHelper;


        public BootScanBackend(StartupSearchHelper startupSearchHelper)
        {
            _startupSearchHelper = startupSearchHelper;
        }


        /// <summary>
        /// Throws ArgumentOutOfRangeException for any kind outside the four handled. Search
        /// failures never arrive here as exceptions because the getters absorb them. Each branch
        /// builds a new list with ToList, so the caller may change it without touching the helper's
        /// list.
        /// </summary>
        public List<IStartupItemBase> GetStartupItems(int sessionId, StartupItemKind itemKind)
        {
            switch (itemKind)
            {
                case StartupItemKind.File:
                    return GetFileStartup(sessionId).Select(item => item as IStartupItemBase).ToList();

                case StartupItemKind.Registry:
                    return GetRegistryStartup(sessionId).Select(item => item as IStartupItemBase).ToList();

                case StartupItemKind.Service:
                    return GetServiceStartup(sessionId).Select(item => item as IStartupItemBase).ToList();

                case StartupItemKind.Scheduler:
                    return GetSchedulerStartup(sessionId).Select(item => item as IStartupItemBase).ToList();

                default:
                    throw new ArgumentOutOfRangeException("itemKind", itemKind, null);
            }
        }


        /// <summary>
        /// Returns the helper's list as is on success; on any exception it logs and returns a fresh
        /// empty list rather than null.
        /// </summary>
        public List<IFileStartupItem> GetFileStartup(int sessionId)
        {
            try
            {
                return _startupSearchHelper.FindFileItems(sessionId);
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Error on getting file startup items");
                return new List<IFileStartupItem>();
            }
        }

        public List<IRegistryStartupItem> GetRegistryStartup(int sessionId)
        {
            try
            {
                return _startupSearchHelper.FindRegistryItems(sessionId);
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Error on getting registry startup items");
                return new List<IRegistryStartupItem>();
            }
        }

        public List<IServiceStartupItem> GetServiceStartup(int sessionId)
        {
            try
            {
                return _startupSearchHelper.FindServiceItems(sessionId);
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Error on getting service startup items");
                return new List<IServiceStartupItem>();
            }
        }

        /// <summary>
        /// Uses the same catch, log and return-empty pattern as the other getters, here for
        /// scheduled task items.
        /// </summary>
        public List<ISchedulerStartupItem> GetSchedulerStartup(int sessionId)
        {
            try
            {
                return _startupSearchHelper.FindSchedulerItems();
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Error on getting scheduler startup items");
                return new List<ISchedulerStartupItem>();
            }
        }
    }
}
