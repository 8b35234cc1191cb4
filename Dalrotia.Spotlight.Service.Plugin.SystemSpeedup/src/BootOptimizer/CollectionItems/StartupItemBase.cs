/*
 * Holds the fields shared by all startup items and converts between them and BootStoreItem.
 * ToBootStoreItem fills the common fields first, then overwrites the defaults according to which
 * item interface the object implements. FromBootStoreItem goes the other way, choosing the
 * concrete class from the store item's Kind. SystemPath, SystemEntry, SystemAttributes and the
 * target fields carry each kind's own data through the store item, so both methods must agree on
 * where every value is placed.
 */
using System;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.BootOptimizer;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.CollectionItems
{
    public class StartupItemBase : IStartupItemBase
    {
        public BootStoreItemState CurrentState { get; set; }
        public string IconFileName { get; set; }
        public bool IsSystem { get; set; }
        public bool IsValid { get; set; }
        public BootStoreItemState OptimizedState { get; set; }
        public string Publisher { get; set; }
        public BootStoreItemState RecommendedState { get; set; }
        public string Title { get; set; }


        /// <summary>
        /// The store item's OriginalState comes from CurrentState and its OptimizedState from
        /// RecommendedState. Type checks run in the order registry, service, file, scheduler, and
        /// the first match wins; an object implementing none of them keeps the defaults and an
        /// unset Kind.
        /// </summary>
        public static BootStoreItem ToBootStoreItem(IStartupItemBase item)
        {
            var result = new BootStoreItem
                         {
                             Title = item.Title,
                             Publisher = item.Publisher,
                             IsNew = false,
                             IsSystem = item.IsSystem,
                             IsValid = item.IsValid,
                             OriginalState = item.CurrentState,
                             OptimizedState = item.RecommendedState,

                             // Default values (may be overwritten)
                             TargetFile = string.Empty,
                             TargetIcon = item.IconFileName,
                             TargetArgs = string.Empty,
                             SystemEntry = item.Title,
                             SystemRestore = string.Empty,
                             IsChecked = true,
                             Description = string.Empty
                         };

            var registryItem = item as IRegistryStartupItem;
            if (registryItem != null)
            {
                result.UserName = registryItem.UserName;
                // A blank user name gives Registry and any other gives RegistryMulti; file items
                // follow the same rule.
                result.Kind = string.IsNullOrWhiteSpace(registryItem.UserName) ? BootStoreItemKind.Registry : BootStoreItemKind.RegistryMulti;
                result.SystemPath = registryItem.Key;
                // Bit 1 of SystemAttributes carries IsWow64 here, and bit 2 carries
                // IsShadowCopyProtected for services; FromBootStoreItem tests the same bits.
                result.SystemAttributes = registryItem.IsWow64 ? 1 : 0;
                // The stored command line is split into target and arguments here and joined again
                // with CombineTargetAndArgs on the way back.
                result.TargetFile = FileUtils.GetCmdTarget(registryItem.Value);
                result.TargetArgs = FileUtils.GetCmdArguments(registryItem.Value);
            }
            else if (item is IServiceStartupItem)
            {
                var serviceItem = item as IServiceStartupItem;
                result.UserName = string.Empty;
                result.Kind = BootStoreItemKind.Service;
                // Services use their name as SystemEntry, which Service rules in the rules backend
                // compare, and a fixed services key as SystemPath.
                result.SystemEntry = serviceItem.ItemName;
                result.SystemPath = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\";
                result.SystemAttributes = serviceItem.IsShadowCopyProtected ? 2 : 0;
            }
            else if (item is IFileStartupItem)
            {
                var fileItem = item as IFileStartupItem;
                result.UserName = fileItem.UserName;
                result.Kind = string.IsNullOrWhiteSpace(fileItem.UserName) ? BootStoreItemKind.File : BootStoreItemKind.FileMulti;
                // SystemEntry gets only the file name, while SystemPath gets the full
                // ItemFileName, which FromBootStoreItem reads back.
                result.SystemEntry = FileUtils.GetFileName(fileItem.ItemFileName);
                result.SystemPath = fileItem.ItemFileName;
                result.SystemAttributes = 0;
                result.TargetFile = fileItem.TargetFileName;
                result.TargetArgs = fileItem.CmdArgs;
                result.SystemRestore = fileItem.BackupFile;
            }
            else if (item is ISchedulerStartupItem)
            {
                // Scheduled tasks keep the Title as SystemEntry, and their task path goes into
                // SystemPath.
                var schedulerItem = item as ISchedulerStartupItem;
                result.Kind = BootStoreItemKind.Scheduler;
                result.SystemPath = schedulerItem.Path;
                result.TargetFile = schedulerItem.TargetFileName;
                result.TargetArgs = schedulerItem.TargetArgs;
                result.SystemRestore = schedulerItem.SystemRestore;
                result.UserName = string.Empty;
            }
            return result;
        }


        /// <summary>
        /// Builds a new item of the class matching Kind, and each Multi kind maps to the same class
        /// as its plain kind. Only the fields each class needs are set, so Publisher, IsSystem,
        /// IsValid and RecommendedState stay at their defaults. The store's OriginalState and
        /// OptimizedState become CurrentState and OptimizedState.
        /// </summary>
        public static IStartupItemBase FromBootStoreItem(BootStoreItem item)
        {
            IStartupItemBase result;

            switch (item.Kind)
            {
                case BootStoreItemKind.Registry:
                case BootStoreItemKind.RegistryMulti:
                    result = new RegistryStartupItem
                             {
                                 Title = item.Title,
                                 CurrentState = item.OriginalState,
                                 OptimizedState = item.OptimizedState,
                                 UserName = item.UserName,
                                 Key = item.SystemPath,
                                 Value = FileUtils.CombineTargetAndArgs(item.TargetFile, item.TargetArgs),
                                 IsWow64 = (item.SystemAttributes & 1) > 0
                             };
                    break;

                case BootStoreItemKind.File:
                case BootStoreItemKind.FileMulti:
                    result = new FileStartupItem
                             {
                                 Title = item.Title,
                                 ItemFileName = item.SystemPath,
                                 CurrentState = item.OriginalState,
                                 OptimizedState = item.OptimizedState,
                                 UserName = item.UserName,
                                 TargetFileName = item.TargetFile,
                                 IconFileName = item.TargetIcon,
                                 CmdArgs = item.TargetArgs,
                                 BackupFile = item.SystemRestore
                             };
                    break;

                // For example, SystemAttributes 3 gives IsShadowCopyProtected true here and
                // IsWow64 true for a registry item, since each kind tests only its own bit.
                case BootStoreItemKind.Service:
                    result = new ServiceStartupItem()
                             {
                                 Title = item.Title,
                                 ItemName = item.SystemEntry,
                                 CurrentState = item.OriginalState,
                                 OptimizedState = item.OptimizedState,
                                 IsShadowCopyProtected = (item.SystemAttributes & 2) > 0
                             };
                    break;

                case BootStoreItemKind.Scheduler:
                    result = new SchedulerStartupItem
                             {
                                 Title = item.Title,
                                 CurrentState = item.OriginalState,
                                 OptimizedState = item.OptimizedState,
                                 Path = item.SystemPath,
                                 TargetFileName = item.TargetFile,
                                 TargetArgs = item.TargetArgs,
                                 SystemRestore = item.SystemRestore,
                                 Description = item.Description
                             };
                    break;

                // Any Kind outside the six listed throws ArgumentOutOfRangeException.
                default:
                    throw new ArgumentOutOfRangeException($"Unsupported BootStoreItemKind: {item.Kind}");
            }
            return result;
        }
    }
}
