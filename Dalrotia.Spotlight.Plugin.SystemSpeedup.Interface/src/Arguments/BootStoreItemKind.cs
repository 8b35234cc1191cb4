/*
 * Lists the kinds a boot store item can have. BootStoreItem.Key hashes the text of the kind's
 * name, not its number.
 */
namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments
{
    public enum BootStoreItemKind
    {
        AutorunAll = 0,
        AutorunCurrent = 1,
        StartupAll = 2,
        StartupCurrent = 3,
        Service = 4,
        Scheduler = 5,
        /// <summary>
        /// From RunItem on, values are implicit and continue from 6, so adding a member above this
        /// one shifts every later number.
        /// </summary>
        RunItem,
        RunOnceItem,
        StartupFile,
        TaskbarFile,
        ServiceRegistryKey,
        SchedulerTask,
        StartupAutorunAllUsersOs,
        StartupAutorunAllUsersFs,
        StartupAutorunCurrentUserOs,
        StartupAutorunCurrentUserFs,
        LogonRegistryServices,
        TasksPrivilege,
        Registry,
        RegistryMulti,
        File,
        FileMulti,
        RegistryCurrentUserRun,
        RegistryCurrentUserRunOnce,
        RegistryLocalMachineRun,
        RegistryLocalMachineRunOnce,
        RegistryLocalMachineRunWow6432Node,
        RegistryLocalMachineRunOnceWow6432Node
    }
}
