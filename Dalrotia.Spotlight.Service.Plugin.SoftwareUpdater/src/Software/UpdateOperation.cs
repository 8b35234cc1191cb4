/*
 * Pairs a product to update with the source that requested it.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software
{
    public class UpdateOperation
    {
        public UpdateOperation(ProductIdentifier id, OperationSource source)
        {
            Id = id;
            Source = source;
        }

        public ProductIdentifier Id { get; }

        public OperationSource Source { get; }

        /// <summary>
        /// Equality and hashing use only Id, so two requests for the same product from different
        /// sources count as duplicates. UpdateQueue relies on this to skip re-queuing.
        /// </summary>
        public override bool Equals(object obj) => obj is UpdateOperation operation && Id.Equals(operation.Id);

        public override int GetHashCode() => Id.GetHashCode();
    }
}
