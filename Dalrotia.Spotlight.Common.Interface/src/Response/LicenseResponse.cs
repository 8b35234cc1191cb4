/*
 * Response carrying license information alongside the status inherited from the base response.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Response
{
    using Dalrotia.Acp.Resources.ConnectClient;

    [Serializable]
    public class LicenseResponse : DefaultResponse
    {
        public LicenseInformation License { get; set; }
    }
}
