/*
 * Per-app update states. Unknown is 0, so an unassigned value reads as Unknown.
 */
namespace Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater
{
    public enum AppWorkflowState
    {
        Unknown,
        Outdated,
        Queued,
        Updating,
        Failed,
        UpToDate,
        Excluded,
        RestartRequired
    }
}
