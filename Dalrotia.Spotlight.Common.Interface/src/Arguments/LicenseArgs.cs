/*
 * License requests: one asks for the license of a given Product, and the other carries a custom
 * login token to verify a license.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Connect;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    #region GetLicense

    [Serializable]
    public class LicenseServiceGetLicenseArgs : DefaultArgs
    {
        public Product Product { get; set; }
    }

    #endregion

    #region VerifyLicense

    [Serializable]
    public class VerifyLicenseArgs : DefaultArgs
    {
        public string CustomLoginToken { get; set; }
    }

    #endregion
}
