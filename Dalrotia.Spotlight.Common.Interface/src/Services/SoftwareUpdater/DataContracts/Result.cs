/*
 * Data-contract base for scan and update outcomes. It holds a state code, whether a restart is
 * required, and an optional error whose nested Errors can hold further detail.
 */
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Dalrotia.SoftwareUpdater.ServiceLibrary.Spotlight.IntegratedUi.DataContracts")]
    public class Result
    {
        [DataMember]
        public ResultStateCode StateCode
        {
            get;
            set;
        }

        [DataMember]
        public bool RestartRequired
        {
            get;
            set;
        }

        [DataMember]
        public ErrorInfo Error
        {
            get;
            set;
        }
    }
}
