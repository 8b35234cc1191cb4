/*
 * Classifies workflow states. Outdated and Failed count as outdated, and every state except
 * UpToDate and Excluded counts as updatable.
 */
namespace Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater
{
    public static class AppWorkflowStateExtensions
    {
        public static bool IsOutdated(this AppWorkflowState state)
        {
            return state == AppWorkflowState.Outdated || state == AppWorkflowState.Failed;
        }

        public static bool IsUpdatable(this AppWorkflowState state)
        {
            return state != AppWorkflowState.UpToDate && state != AppWorkflowState.Excluded;
        }
    }
}
