/*
 * Runs scheduled antivirus updates. The executor can run, and its jobs count as valid, only while
 * the protection SDK is installed; mode and arguments are not used in any of these checks.
 * Execution either reports an update already in progress as success or starts a new one.
 */
using System;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Updater;
using Dalrotia.Spotlight.Service.Core.Scheduler;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Scheduler
{
    [ExportEx(typeof(ISchedulerExecutor))]
public class AvUpdateSchedulerExecutor : ISchedulerExecutor
{
    private readonly IAntivirusUpdater _antivirusUpdater;
    private readonly IEndpointProtectionInfo _endpointProtectionInfo;

    public AvUpdateSchedulerExecutor(IEndpointProtectionInfo endpointProtectionInfo, IAntivirusUpdater antivirusUpdater)
    {
        _endpointProtectionInfo = endpointProtectionInfo;
        _antivirusUpdater = antivirusUpdater;
    }

    public Guid ExecutorId => Definitions.Executors[TaskExecutor.AvUpdate];

    public bool CanExecute(ExecuteMode mode, string arguments)
    {
        return _endpointProtectionInfo.IsProtectionSdkInstalled;
}

    public bool Execute(ExecuteMode mode, string arguments)
        {
        // When an update is already running, this returns true without starting another; otherwise
        // it returns the result of StartUpdate(false).
        return _antivirusUpdater.IsUpdating || _antivirusUpdater.StartUpdate(false);
    }

    public bool IsValidJob(ExecuteMode mode, string arguments)
    {
        return _endpointProtectionInfo.IsProtectionSdkInstalled;
    }
}
}
