/*
 * Turns stored message records into at most one banner message model, with Maybe covering the case
 * where none applies.
 */
using System.Collections.Generic;
using Dalrotia.Functional;
using Dalrotia.Oxygen.Ncp.Db;
using Dalrotia.Spotlight.UI.Common.Ncp.Models;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.Banner
{
    internal interface IBannerMessageConverter
    {
        Maybe<IMessageModel> Convert(IEnumerable<MCRecordData> records);
    }
}
