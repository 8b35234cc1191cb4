/*
 * Defines how a set of product ids moving to a new workflow state is folded into an existing
 * product dictionary.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software
{
    using System.Collections.Generic;
    using Common.Interface.Services.SoftwareUpdater;
    using Common.Interface.Services.SoftwareUpdater.DataContracts;

    using static Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.AppWorkflowState;

    public interface IProductReducer
    {
        /// <summary>
        /// The strategy chooses between a priority-aware reduction and one that also accounts for
        /// cancel or retry.
        /// </summary>
        ProductDictionary Reduce(
            IReadOnlyCollection<ProductIdentifier> ids, 
            AppWorkflowState newState, 
            ProductDictionary existingProducts, 
            ReducerStrategy reducerStrategy);
    }
}
