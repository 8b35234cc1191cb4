/*
 * Data contract wrapping a product version as a display string; no parsing or ordering is applied.
 */
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Dalrotia.SoftwareUpdater.ServiceLibrary.Spotlight.IntegratedUi.DataContracts")]
    public class ProductVersion
    {
        [DataMember]
        public string DisplayVersion
        {
            get;
            set;
        }
    }
}
