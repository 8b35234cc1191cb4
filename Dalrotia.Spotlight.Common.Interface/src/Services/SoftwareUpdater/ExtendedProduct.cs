/*
 * Client-side view of a software product that adds a workflow state and the state held before it.
 * One FromProduct overload builds it from a service Product, deriving the state and setting both
 * State and PreviousState to it. The other copies an existing ExtendedProduct under a new state
 * and keeps the old State as PreviousState. Neither overload mutates its input, so each transition
 * yields a new object.
 */
using System.Runtime.Serialization;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;

namespace Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater
{
    [DataContract]
    public class ExtendedProduct
    {
        [DataMember]
        public ProductIdentifier Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public ProductIcon ProductIcon { get; set; }

        [DataMember]
        public ProductVersion ProductVersion { get; set; }

        [DataMember]
        public ProductVersion AvailableProductVersion { get; set; }

        [DataMember]
        public ProductUpdateSeverity ProductUpdateSeverity { get; set; }

        [DataMember]
        public System.Uri ManualUpdateUrl { get; set; }

        [DataMember]
        public bool IsOptional { get; set; }

        [DataMember]
        public AppWorkflowState State { get; set; }

        /// <summary>
        /// Has no DataMember, so DataContractSerializer drops it and a deserialized instance holds
        /// the enum's default value here.
        /// </summary>
        public AppWorkflowState PreviousState { get; set; }

        public static ExtendedProduct FromProduct(Product product )
        {            
            // Null input yields null instead of throwing, so ProductDictionary can map a sequence
            // containing nulls and let its filter drop them.
            if (product == null)
                return null;

            AppWorkflowState state = GetWorkflowState(product);

            return new ExtendedProduct
            {
                Id = product.Id,
                Name = product.Name,
                AvailableProductVersion = product.AvailableProductVersion,
                ProductVersion = product.ProductVersion,
                ProductIcon = product.ProductIcon,
                ProductUpdateSeverity = product.ProductUpdateSeverity,
                ManualUpdateUrl = product.ManualUpdateUrl,
                IsOptional = product.IsOptional,
                State = state,
                PreviousState = state
            };            
        }

        /// <summary>
        /// Copies every field and shifts states. For example, moving a product from Outdated to
        /// Updating gives State Updating and PreviousState Outdated.
        /// </summary>
        public static ExtendedProduct FromProduct(ExtendedProduct product, AppWorkflowState state)
        {
            if (product == null)
                return null;

            return new ExtendedProduct
            {
                Id = product.Id,
                Name = product.Name,
                ProductIcon = product.ProductIcon,
                ProductVersion = product.ProductVersion,
                AvailableProductVersion = product.AvailableProductVersion,
                ProductUpdateSeverity = product.ProductUpdateSeverity,
                ManualUpdateUrl = product.ManualUpdateUrl,
                IsOptional = product.IsOptional,
                State = state,
                PreviousState = product.State
            };
        }

        /// <summary>
        /// Exclusion wins over version state, and any ProductState other than UpToDate maps to
        /// Outdated. This path therefore never yields Updating or Failed.
        /// </summary>
        private static AppWorkflowState GetWorkflowState(Product product)
        {
            if (product.IsExcluded)
                return AppWorkflowState.Excluded;

            if (product.ProductState != ProductState.UpToDate)
                return AppWorkflowState.Outdated;

            return AppWorkflowState.UpToDate;
        }
    }
}
