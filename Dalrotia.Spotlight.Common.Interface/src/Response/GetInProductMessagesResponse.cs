/*
 * Response carrying an array of in-product messages on top of the base status.
 */
namespace Dalrotia.Spotlight.Common.Interface.Response
{
    using System;
    using Notifications;

    [Serializable]
    public class GetInProductMessagesResponse : DefaultResponse
    {
        public InProductMessage[] InProductMessages { get; set; }
    }
}
