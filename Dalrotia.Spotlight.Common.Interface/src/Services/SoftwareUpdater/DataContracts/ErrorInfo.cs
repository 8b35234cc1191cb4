/*
 * Data-contract error with a numeric code, a message and a nested list of further errors, forming
 * a tree.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Dalrotia.SoftwareUpdater.ServiceLibrary.Spotlight.IntegratedUi.DataContracts")]
    public class ErrorInfo
    {
        [DataMember]
        public int Code
        {
            get;
            set;
        }

        [DataMember]
        public string Message
        {
            get;
            set;
        }

        /// <summary>
        /// The empty list exists only for objects built in code. DataContractSerializer does not
        /// run initializers, so a deserialized instance can hold null if the member is absent.
        /// </summary>
        [DataMember]
        public List<ErrorInfo> Errors
        {
            get;
            set;
        } = new List<ErrorInfo>();
    }
}
