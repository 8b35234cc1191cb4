/*
 * Builds an IStateViewModel from a workflow state, the product id and a manual update Uri, giving
 * the state object the context it needs beyond its state value.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;

// ReSharper disable once CheckNamespace
namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.States
{
    internal interface IStateViewModelFactory
    {
        IStateViewModel Create(AppWorkflowState state, ProductIdentifier id, Uri manualUpdateUri);
    }
}
