/*
 * Builds an optional Uri from an in-product message.
 */
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Functional;
using System;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Interfaces
{
    public interface IUriBuilder
    {
        Maybe<Uri> BuildUriFrom(InProductMessage message);
    }
}
