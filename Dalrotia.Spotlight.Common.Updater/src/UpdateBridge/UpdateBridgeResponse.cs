/*
 * JSON reply from the update bridge, holding a result, an error or both. The result supports two
 * shapes: a server with one or more file names, or a component ID with a direct download URL.
 * UpdateInfoFactory tries both shapes and discards any response whose error is non-null.
 */
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Common.Updater.UpdateBridge
{
    [DataContract]
    public class UpdateBridgeResponse
    {
        [DataContract]
        public class UpdateBridgeResult
        {
            [DataMember(Name = "server")]
            public string Server { get; set; }

            [DataMember(Name = "filename")]
            public string Filename { get; set; }

            /// <summary>
            /// Used only when "filename" is blank, and then only its first element.
            /// </summary>
            [DataMember(Name = "filenames")]
            public string[] Filenames { get; set; }

            [DataMember(Name = "componentId")]
            public string ComponentId { get; set; }

            [DataMember(Name = "downloadUrl")]
            public System.Uri DownloadUrl { get; set; }
        }

        [DataContract]
        public class UpdateBridgeError
        {
            [DataMember(Name = "message", IsRequired = true)]
            public string Message { get; set; }

            [DataMember(Name = "code", IsRequired = true)]
            public int Code { get; set; }
        }
        
        [DataMember(Name = "result")]
        public UpdateBridgeResult Result { get; set; }

        [DataMember(Name = "error")]
        public UpdateBridgeError Error { get; set; }
    }
}
