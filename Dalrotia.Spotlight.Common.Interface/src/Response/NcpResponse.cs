/*
 * Response carrying a MessageBase message, typed by the generic parameter, alongside the status.
 */
namespace Dalrotia.Spotlight.Common.Interface.Response
{
    using Oxygen.Ncp.Commands;
    using System;

    [Serializable]
    public class NcpResponse<T> : DefaultResponse
    {
        public MessageBase<T> Message { get; set; }
    }
}
