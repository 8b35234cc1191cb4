using System.Runtime.Serialization;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// A USB volume that arrived.
    /// </summary>
    [DataContract]
    public struct UsbDeviceItem
    {
        [DataMember(Name = "rootPath")]
        public string RootPath { get; set; }

        [DataMember(Name = "volumeName")]
        public string VolumeName { get; set; }

        [DataMember(Name = "fileSystem")]
        public string FileSystem { get; set; }

        [DataMember(Name = "serialNumber")]
        public uint SerialNumber { get; set; }
    }
}
