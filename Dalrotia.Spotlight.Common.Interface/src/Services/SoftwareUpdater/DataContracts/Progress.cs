/*
 * Data-contract base for scan and update progress, carrying a nullable integer value that may be
 * absent.
 */
using System;
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Dalrotia.SoftwareUpdater.ServiceLibrary.Spotlight.IntegratedUi.DataContracts")]
    public class Progress
    {
        [DataMember]
        public int? Value
        {
            get;
            set;
        }
    }
}
