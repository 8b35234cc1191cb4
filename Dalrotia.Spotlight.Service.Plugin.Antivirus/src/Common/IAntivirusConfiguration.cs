/*
 * Reads and writes configuration-file entries by section and key, checks passwords and returns the
 * public key.
 */
using System;
using System.Net;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    public interface IAntivirusConfiguration
    {
        /// <summary>
        /// The write reports its outcome through an optional HttpStatusCode callback rather than a
        /// return value. A null callback means the caller gets no result.
        /// </summary>
        void SetConfigurationFileEntry(string section, string key, string value, Action<HttpStatusCode> responseHandler = null);

        /// <summary>
        /// The read is synchronous and takes a fallback value from the caller.
        /// </summary>
        string GetConfigurationFileEntry(string section, string key, string defaultValue);

        AntivirusPasswordProtection GetPasswordProtection(AntivirusPwdProtected pwdProtected);

        bool GetPasswordVerification(string encryptedPwd);

        AntivirusPublicKey GetPublicKey();
    }
}
