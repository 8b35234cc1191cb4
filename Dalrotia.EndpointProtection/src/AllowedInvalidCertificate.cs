/*
 * Serializable pair of a domain and a certificate thumbprint, written under the camel-case member
 * names below.
 */
using System.Runtime.Serialization;

namespace Dalrotia.EndpointProtection {
	[DataContract]
	public struct AllowedInvalidCertificate {
		[DataMember(Name = "domain")]
		public string Domain { get; set; }
		[DataMember(Name = "certificateThumbprint")]
		public string CertificateThumbprint { get; set; }
	}
}
