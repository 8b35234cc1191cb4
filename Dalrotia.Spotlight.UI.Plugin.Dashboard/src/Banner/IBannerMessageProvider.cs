/*
 * Supplies banner message models as a stream; BannerViewModel takes only the first.
 */
using System;
using Dalrotia.Spotlight.UI.Common.Ncp.Models;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.Banner
{
    internal interface IBannerMessageProvider
    {
        IObservable<IMessageModel> GetMessage();
    }
}
