/*
 * Internal state object exposing its AppWorkflowState. ApplyTransition returns an IStateViewModel
 * for the new state, so callers should keep the returned object.
 */
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;

// ReSharper disable once CheckNamespace
namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.States
{
    internal interface IStateViewModel
    {
        AppWorkflowState Value { get; }

        IStateViewModel ApplyTransition(AppWorkflowState newState);
    }
}
