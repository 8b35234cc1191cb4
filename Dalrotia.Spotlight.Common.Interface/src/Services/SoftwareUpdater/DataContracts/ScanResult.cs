/*
 * Scan outcome extending Result with found and unsupported products, each keyed by
 * ProductIdentifier, plus an optional finish time.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Dalrotia.SoftwareUpdater.ServiceLibrary.Spotlight.IntegratedUi.DataContracts")]
    public class ScanResult : Result
    {
        /// <summary>
        /// Keys rely on ProductIdentifier value equality, so identifiers with the same Id string
        /// address the same entry; the dictionary starts empty when built in code.
        /// </summary>
        [DataMember]
        public Dictionary<ProductIdentifier, Product> FoundProducts
        {
            get;
            set;
        } = new Dictionary<ProductIdentifier, Product>();

        [DataMember]
        public Dictionary<ProductIdentifier, Product> UnsupportedProducts
        {
            get;
            set;
        } = new Dictionary<ProductIdentifier, Product>();

        [DataMember]
        public DateTimeOffset? FinishedTimeStamp
        {
            get;
            set;
        }
    }
}
