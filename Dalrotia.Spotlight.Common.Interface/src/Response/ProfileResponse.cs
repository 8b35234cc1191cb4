/*
 * Response carrying profile information alongside the status inherited from the base response.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Response
{
    using Dalrotia.Acp.Resources.ConnectClient;

    [Serializable]
    public class ProfileResponse : DefaultResponse
    {
        public ProfileInfoData Profile { get; set; }
    }
}
