using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.AcpResources
{
    /// <summary>
    /// Password protection flag to be set in the Product configuration.
    /// </summary>
    [DataContract]
    public class PasswordProtection
    {
        /// <summary>
        /// Carried as a string rather than a bool, so the value is passed on exactly as it was
        /// sent.
        /// </summary>
        [DataMember(Name = "pwd_protected")]
        public string PwdProtected { get; set; }
    }

    /// <summary>
    /// Encrypted password to be set in the Product configuration.
    /// </summary>
    [DataContract]
    public class PasswordVerification
    {
        [DataMember(Name = "encrypted_pwd")]
        public string EncryptedPwd { get; set; }
    }
}
