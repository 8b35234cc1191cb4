/*
 * Treats both the UpToDate and the Excluded workflow states as up to date, so an excluded app
 * counts as needing no update.
 */
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels
{
    public static class AppWorkflowStateExtensions
    {
        public static bool IsUpToDate(this AppWorkflowState state)
        {
            return state == AppWorkflowState.UpToDate || state == AppWorkflowState.Excluded;
        }
    }
}
