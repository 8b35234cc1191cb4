/*
 * Merges a batch of product ids entering a new workflow state into the existing product dictionary
 * and returns a new dictionary. Ids not seen before get a fresh product in the new state. Existing
 * products outside the batch keep their state. Products in both are reconciled by a state reducer
 * chosen from the strategy. The default reducer keeps whichever state has the larger underlying
 * enum value, and the other one also lets two specific transitions through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software
{
    [ExportEx(typeof(IProductReducer))]
    sealed class ProductReducer : IProductReducer
    {
        public ProductDictionary Reduce(IReadOnlyCollection<ProductIdentifier> ids, AppWorkflowState newState, ProductDictionary existingProducts, ReducerStrategy reducerStrategy)
        {
            // A null existing dictionary is treated as empty, so every id in the batch becomes a
            // new product.
            existingProducts = existingProducts ?? new ProductDictionary();
            // ids must be non-null. Concat then Distinct yields the batch ids first, then the
            // remaining existing keys, each id once, before NonNull is applied.
            return new ProductDictionary(
                ids
                    .Concat(existingProducts.Keys)
                    .Distinct()
                    .NonNull()
                    .Select(id =>
                    {
                        if (!existingProducts.TryGetValue(id, out var existingProduct))
                        {
                            return new ExtendedProduct
                            {
                                Id = id,
                                State = newState
                            };
                        }

                        // here we check if product is vis-a-vis to app operation then we reduce the state
                        if (!ids.Contains(id))
                        {
                            return existingProduct;
                        }

                        // Only ids that are both in the batch and already known reach the reducer.
                        return ReduceProduct(id, newState, existingProduct, reducerStrategy);
                    })
            );
        }

        private static ExtendedProduct ReduceProduct(ProductIdentifier id, AppWorkflowState state, ExtendedProduct existingProduct, ReducerStrategy reducerStrategy)
        {
            var stateReducerFunc = GetStateReducerFunc(reducerStrategy);

            // A known key can still map to a null product; it is replaced by a fresh product in
            // the new state.
            if (existingProduct == null)
            {
                return new ExtendedProduct
                {
                    Id = id,
                    State = state
                };
            }

            // The existing product is rebuilt through ExtendedProduct.FromProduct with the reduced
            // state.
            return ExtendedProduct.FromProduct(existingProduct, stateReducerFunc(state, existingProduct.State));
        }

        private delegate AppWorkflowState StateReducerFunc(AppWorkflowState newState, AppWorkflowState existingState);

        /// <summary>
        /// The lambda reads PriorityAwareReduceState only when invoked, not at initialization, so
        /// declaring it before that field is harmless.
        /// </summary>
        private static readonly StateReducerFunc PriorityAndCancelOrRetryAwareReduceState =
            (newState, existingState) =>
            {
                // Outdated over Updating and Updating over Failed return the new state whatever
                // the numeric order. Every other pair falls back to the max rule.
                if ((newState == AppWorkflowState.Outdated && existingState == AppWorkflowState.Updating)
                    || (newState == AppWorkflowState.Updating && existingState == AppWorkflowState.Failed))
                {
                    return newState;
                }

                return PriorityAwareReduceState(newState, existingState);
            };

        /// <summary>
        /// Priority follows the enum's numeric values. For example, an existing state numbered
        /// higher than the incoming one is kept unchanged.
        /// </summary>
        private static readonly StateReducerFunc PriorityAwareReduceState = (newState, existingState) => (AppWorkflowState)Math.Max((int)newState, (int)existingState);

        private static StateReducerFunc GetStateReducerFunc(ReducerStrategy reducerReducerStrategy)
        {
            switch (reducerReducerStrategy)
            {
                // The position of default does not matter. Any value other than
                // PriorityAndCancelOrRetryAware, including undefined ones, gets the plain max
                // reducer.
                default:
                    return PriorityAwareReduceState;
                case ReducerStrategy.PriorityAndCancelOrRetryAware:
                    return PriorityAndCancelOrRetryAwareReduceState;
            }
        }
    }
}
