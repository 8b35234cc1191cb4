/*
 * Shared base for the per-app workflow states: each subclass fixes its Value and the states it may
 * move to. ApplyTransition either keeps the current object or asks the factory for a new one that
 * carries the same AppId and ManualUpdateUri.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.States
{
    internal abstract class BaseStateViewModel : IStateViewModel
    {
        private readonly IStateViewModelFactory _stateFactory;

        protected BaseStateViewModel(IStateViewModelFactory stateFactory, ProductIdentifier appId, Uri manualUpdateUri)
        {
            _stateFactory   = stateFactory;
            AppId           = appId;
            ManualUpdateUri = manualUpdateUri;
        }

        protected ProductIdentifier AppId { get; }

        protected Uri ManualUpdateUri { get; }

        public abstract AppWorkflowState Value { get; }

        protected abstract AppWorkflowState[] AllowedTransitions { get; }

        /// <summary>
        ///     Provides new state view model if the specified transition is allowed, otherwise returns <c>this</c>.
        /// </summary>
        /// <param name="newState">The new state</param>
        public IStateViewModel ApplyTransition(AppWorkflowState newState)
        {
            // A target that is not in AllowedTransitions gives back this same instance, so an
            // empty list makes the state final.
            if (Array.IndexOf(AllowedTransitions, newState) == -1)
                return this;

            // A permitted target yields a new object from the factory, even when it has the same
            // Value as the current one.
            return _stateFactory.Create(newState, AppId, ManualUpdateUri);
        }
    }
}
