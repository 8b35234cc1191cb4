using System;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Interfaces
{
    /// <summary>
    /// Given a message, extracts an URL to use as the basis for the final message URL.
    /// </summary>
    public interface IUrlExtractor
    {
        Maybe<Uri> GetUri(InProductMessage message);
    }
}
