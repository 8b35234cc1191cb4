/*
 * Data contract for a software product as reported by the update service. It carries name,
 * identifier, state, exclusion and optional flags, icon, installed and available versions, update
 * severity, and a manual update link. ExtendedProduct.FromProduct reads it to derive a workflow
 * state, and CachedProduct copies its id, name and icon.
 */
using System;
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Dalrotia.SoftwareUpdater.ServiceLibrary.Spotlight.IntegratedUi.DataContracts")]
    public class Product
    {
        [DataMember]
        public string Name
        {
            get;
            set;
        }

        [DataMember]
        public ProductIdentifier Id
        {
            get;
            set;
        }

        [DataMember]
        public ProductState ProductState
        {
            get;
            set;
        }

        /// <summary>
        /// When true, ExtendedProduct maps the product to Excluded whatever its ProductState.
        /// </summary>
        [DataMember]
        public bool IsExcluded
        {
            get;
            set;
        }

        [DataMember]
        public bool IsOptional
        {
            get;
            set;
        }

        [DataMember]
        public ProductIcon ProductIcon
        {
            get;
            set;
        }

        [DataMember]
        public ProductVersion ProductVersion
        {
            get;
            set;
        }

        /// <summary>
        /// Compared with ProductVersion only as display strings; no version ordering is applied
        /// here.
        /// </summary>
        [DataMember]
        public ProductVersion AvailableProductVersion
        {
            get;
            set;
        }

        [DataMember]
        public ProductUpdateSeverity ProductUpdateSeverity
        {
            get;
            set;
        }

        [DataMember]
        public System.Uri ManualUpdateUrl
        {
            get;
            set;
        }
    }
}
