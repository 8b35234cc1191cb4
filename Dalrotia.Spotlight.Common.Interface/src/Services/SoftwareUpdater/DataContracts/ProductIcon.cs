/*
 * Data contract carrying a product icon as a raw byte array of bitmap data.
 */
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Dalrotia.SoftwareUpdater.ServiceLibrary.Spotlight.IntegratedUi.DataContracts")]
    public class ProductIcon
    {
        [DataMember]
        public byte[] BitmapData
        {
            get;
            set;
        }
    }
}
