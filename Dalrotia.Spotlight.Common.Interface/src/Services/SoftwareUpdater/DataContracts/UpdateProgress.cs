/*
 * Update progress that also names, by identifier, the product currently being updated.
 */
using System;
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Dalrotia.SoftwareUpdater.ServiceLibrary.Spotlight.IntegratedUi.DataContracts")]
    public class UpdateProgress : Progress
    {
        [DataMember]
        public ProductIdentifier Product
        {
            get;
            set;
        }
    }
}
