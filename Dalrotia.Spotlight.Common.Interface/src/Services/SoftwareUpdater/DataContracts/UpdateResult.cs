/*
 * Outcome of updating one product: the base Result fields plus the product's identifier and an
 * optional completion time.
 */
using System;
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Dalrotia.SoftwareUpdater.ServiceLibrary.Spotlight.IntegratedUi.DataContracts")]
    public class UpdateResult : Result
    {
        [DataMember]
        public ProductIdentifier Product
        {
            get; 
            set;
        }

        [DataMember]
        public DateTimeOffset? FinishedTimeStamp
        {
            get;
            set;
        }
    }
}
